/*
 * Checks UniqueNameCreator: a taken name gets a higher number, and a blank name is replaced.
 */
using TelriRa.AutomationPortal.Api.Naming;
using Xunit;

namespace Api.Tests
{
    public class NamingTests
    {
        [Fact]
        public void NewNamesCountUpPastTheNamesTakenIgnoringCase()
        {
            IUniqueNameCreator creator = new UniqueNameCreator();

            Assert.Equal("Panel", creator.Create("Panel", new[] { "Controller1" }));
            // "Panel1" and "panel2" are both taken, the second one despite its case, so counting
            // goes on to 3.
            Assert.Equal("Panel3", creator.Create("Panel1", new[] { "Panel1", "panel2" }));
            Assert.Equal("Controller1", creator.CreateWithNumberSuffix("Controller", new string[0]));
            // A name of spaces only gives the default.
            Assert.Equal("Device", creator.ApplyNamingRules("  ", "Device"));
        }
    }
}
