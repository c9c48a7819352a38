/*
 * Flags a project name that is null, empty or longer than 255 characters, using the localized
 * too-long message. A true result from Validate marks the value as breaking the rule.
 */
using System;
using System.Linq.Expressions;

using TelriRa.Localization;
using Cinch;

namespace TelriRa.AutomationPortal.Main.Private.ViewModels.Rules
{
    internal class ProjectNameLengthRule : SimpleGenericRule<string>
    {
        private const int MaxProjectNameLength = 255;

        public ProjectNameLengthRule(Expression<Func<string>> targetProperty) :
            base(targetProperty, ApplicationTexts.TooLongProjectName)
        {
        }

        protected override bool Validate(string value)
        {
            if (value == null)
            {
                return true;

            }

            // Examples: "" (length 0) is broken and "Plant1" (length 6) passes. A 256-character
            // name skips this branch and is broken by the final return.
            if (value.Length <= MaxProjectNameLength)
            {
                return value.Length == 0;
            }

            return true;
        }
    }
}
