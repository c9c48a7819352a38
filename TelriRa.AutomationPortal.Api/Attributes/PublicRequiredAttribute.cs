/*
 * An attribute for any target that carries a required reason; the constructor asserts that the
 * reason is not null, empty or whitespace.
 */
using System;
using TelriRa.Common.Assertion;

namespace TelriRa.AutomationPortal.Api.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PublicRequiredAttribute : Attribute
    {
        public PublicRequiredAttribute(string reason)
        {
            Assert.IsNotNullOrWhiteSpace(reason);

            Reason = reason;
        }

        public string Reason { get; private set; }
    }
}
