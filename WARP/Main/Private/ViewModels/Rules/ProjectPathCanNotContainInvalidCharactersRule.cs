/*
 * Flags a string that contains any character returned by Path.GetInvalidPathChars and reports the
 * localized invalid-characters message. Null and empty strings are not reported here. A true
 * result from Validate marks the value as breaking the rule.
 */
using System;
using System.Linq.Expressions;
using System.IO;

using TelriRa.Localization;
using Cinch;

namespace TelriRa.AutomationPortal.Main.Private.ViewModels.Rules
{
    internal class ProjectPathCanNotContainInvalidCharactersRule : SimpleGenericRule<string>
    {
        public ProjectPathCanNotContainInvalidCharactersRule(Expression<Func<string>> targetProperty) :
            base(targetProperty, ApplicationTexts.ContainsInvalidCharacters)
        {
        }

        protected override bool Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // For example, a value containing a tab character matches an invalid path character,
            // so IndexOfAny returns its position and the rule is broken.
            return value.IndexOfAny(Path.GetInvalidPathChars()) >= 0;
        }
    }
}
