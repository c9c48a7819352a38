using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace System.Linq.Expressions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        ///     Method to get the name of the property provided in a lambda expression.
        /// </summary>
        /// <param name="nameExpression">Lambda expression to get the name from.</param>
        /// <returns>Returns the property name.</returns>
        public static string GetName<T>(this Expression<T> nameExpression)
        {
            // Unary expression is created when the lambda expression returns an object.
            // In this case memberexpression is always the operand.
            // If unary is null the property is a value type and the body contains the member expression.
            var unaryExpression = nameExpression.Body as UnaryExpression;
            // For example, () => Count typed as Func<object> wraps Count in a Convert node, so its
            // operand is used. Typed as Func<int>, the body is the member itself. Any other body
            // shape throws InvalidCastException.
            var memberExpression = unaryExpression != null ? (MemberExpression)unaryExpression.Operand : (MemberExpression)nameExpression.Body;
            return memberExpression.Member.Name;
        }
    }
}
