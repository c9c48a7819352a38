using System;
using System.Linq.Expressions;
using System.Reflection;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.Common.Reflection
{
    /// <summary>
    /// Turns lambda expressions into member names, so callers can name a property or method without
    /// a string literal that a rename would miss.
    /// </summary>
    public static class MemberInfoSupport
    {
        /// <summary>
        /// Extracts the name of a property from an expression.
        /// Example: MemberInfoSupport.ExtractPropertyName( () => DefaultStringProperty );
        /// </summary>
        /// <typeparam name="T">Type of parameter.</typeparam>
        /// <param name="propertyExpression">Expression identifying the property.</param>
        /// <returns>The name of the property.</returns>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            // Only instance properties are accepted: a static property throws ArgumentException,
            // and a field or any other body fails an assertion.
            var property = ExtractPropertyProperty(propertyExpression);
            return property.Name;
        }

        /// <summary>
        /// Extracts the name of a method from an expression.
        /// Example: MemberInfoSupport.ExtractMethodName(() => DefaultMethod(null, null, 0));
        /// </summary>
        /// <param name="methodExpression">Expression identifying the method.</param>
        /// <returns>The name of the method.</returns>
        public static string ExtractMethodName(Expression<Action> methodExpression)
        {
            // The explicit type argument makes the call resolve to the private generic overload.
            // With T = Action the public Func overload does not apply.
            return ExtractMethodName<Action>(methodExpression);
        }

        /// <summary>
        /// Extracts the name of a method from an expression.
        /// Example: MemberInfoSupport.ExtractMethodName(() => DefaultMethod(null, null, 0));
        /// </summary>
        /// <typeparam name="T">Type of parameter.</typeparam>
        /// <param name="methodExpression">Expression identifying the method.</param>
        /// <returns>The name of the method.</returns>
        public static string ExtractMethodName<T>(Expression<Func<T>> methodExpression)
        {
            // With T = Func<T> only the private overload fits, so this cannot call itself.
            return ExtractMethodName<Func<T>>(methodExpression);
        }

        /// <summary>
        /// Get default value.
        /// </summary>
        /// <typeparam name="T">Type of default value.</typeparam>
        /// <returns>The default value.</returns>
        public static T GetDefault<T>()
        {
            return default(T);
        }

        private static PropertyInfo ExtractPropertyProperty<T>(Expression<Func<T>> propertyExpression)
        {
            Assert.IsNotNull(propertyExpression, "propertyExpression is null.");

            // For this two cast to work, x.Property, the compiler must generate x => x.Property  
            var memberExpression = propertyExpression.Body as MemberExpression;

            Assert.IsNotNull(memberExpression, "propertyExpression is null.");

            // A field access is also a MemberExpression, but its Member is a FieldInfo, so it
            // fails here.
            var property = Assert.CastNotNull<PropertyInfo>(memberExpression.Member, "propertyExpression is null.");

            // The true argument includes non-public getters, so a property with a private getter
            // is still checked for being static.
            if (property.GetGetMethod(true).IsStatic)
            {
                throw new ArgumentException("The expression is for a static property.", "propertyExpression");
            }

            return property;
        }

        private static string ExtractMethodName<T>(Expression<T> methodExpression)
        {
            Assert.IsNotNull(methodExpression, "methodExpression is null.");

            // Only the outermost call counts. () => A(B()) yields "A", and a body that is not a
            // call, such as a property access, fails the next assertion.
            var methodCallExpression = methodExpression.Body as MethodCallExpression;

            Assert.IsNotNull(methodCallExpression, "methodExpression is null or not a technically a method call.");

            return methodCallExpression.Method.Name;
        }
    }
}
