/*
 * Property attribute naming a validation rule type. AllowMultiple lets one property carry several
 * rules, each fixed by its constructor.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Devices
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ValidateAttribute : System.Attribute
    {
        private Type validationRuleType;

        public ValidateAttribute(Type validationRuleType) 
        {
            ValidationRuleType = validationRuleType;
        }

        public Type ValidationRuleType 
        {
            get { return validationRuleType; }
            private set { validationRuleType = value; }
        }
    }
}
