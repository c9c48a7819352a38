/*
 * Flags a string property that contains a dot, comma, slash or backslash and reports the localized
 * invalid-characters message. A true result from Validate marks the value as breaking the rule.
 */
using System;
using System.Linq.Expressions;

using TelriRa.Localization;
using Cinch;

namespace TelriRa.AutomationPortal.Main.Private.ViewModels.Rules
{
    internal class NoSpecialCharacterRule : SimpleGenericRule<string>
    {
        public NoSpecialCharacterRule(Expression<Func<string>> targetProperty) :
            base(targetProperty, ApplicationTexts.ContainsInvalidCharacters)
        {
        }

        protected override bool Validate(string value)
        {
            // A null name is not reported by this rule.
            if (value == null)
            {
                return false;
            }

            char[] invalidCharacters  = { '.', ',', '/', '\\' };

            // For example, "My.Project" has a dot at index 2, so the result is true and the rule
            // is broken.
            return value.IndexOfAny(invalidCharacters) >= 0;
        }
    }
}
