// Stand-in for Cinch v2 (Cinch.WPF): validation rules added to an EditableValidatingViewModelBase.
namespace Cinch
{
    using System;
    using System.Linq.Expressions;

    /// <summary>A validation rule; <see cref="IsBroken"/> is true when the rule is violated.</summary>
    public abstract class Rule
    {
        internal Rule(string propertyName, string description)
        {
            this.PropertyName = propertyName;
            this.Description = description;
        }

        internal string PropertyName { get; }

        internal string Description { get; }

        internal abstract bool IsBroken(object domainObject);
    }

    /// <summary>Rule on one property, given as <c>() =&gt; Property</c>; <see cref="Validate"/> returns true when the value breaks it.</summary>
    public abstract class SimpleGenericRule<T> : Rule
    {
        private readonly Func<T> getValue;

        protected SimpleGenericRule(Expression<Func<T>> targetProperty, string description)
            : base(Members.NameOf(targetProperty), description)
        {
            this.getValue = targetProperty.Compile();
        }

        protected abstract bool Validate(T value);

        internal override bool IsBroken(object domainObject)
        {
            return this.Validate(this.getValue());
        }
    }

    /// <summary>Rule on the whole view model: the predicate returns true when the object breaks it.</summary>
    public class GenericRule<T> : Rule
    {
        private readonly Func<T, bool> isBroken;

        public GenericRule(Func<T, bool> isBroken)
            : base(null, null)
        {
            this.isBroken = isBroken;
        }

        internal override bool IsBroken(object domainObject)
        {
            return this.isBroken((T)domainObject);
        }
    }

    internal static class Members
    {
        /// <summary>Name of the member that a lambda such as <c>x =&gt; (object)x.Member</c> reads.</summary>
        public static string NameOf(LambdaExpression expression)
        {
            Expression body = expression.Body;
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            return ((MemberExpression)body).Member.Name;
        }
    }
}
