/*
 * Tests that CommandLineService parses a fixed argument array. Switches take a "/" or "-" prefix,
 * are matched case-insensitively, and split at "=" into name and parameter. FileName and
 * FirstArgumentIsPackage are read from the same array.
 */
using TelriRa.Common.CommandLine;
using Xunit;

namespace Common.Tests
{
    public class CommandLineServiceTests
    {
        /// <summary>
        /// Sets Arguments directly, so each test supplies its own command line and reads nothing
        /// from the process.
        /// </summary>
        private static ICommandLineService Start(params string[] arguments)
        {
            return new CommandLineService { Arguments = arguments };
        }

        [Fact]
        public void PortalStartArgumentsAreRead()
        {
            var service = Start("/InstallPackage=C:\\p\\a.package", "-UpdateOk", "-my-project.wap");

            Assert.True(service.CheckSwitch("InstallPackage"));
            Assert.True(service.CheckSwitch("updateok"));
            Assert.False(service.CheckSwitch("UpdateFailed"));
            // The parameter is everything after "=", backslashes included.
            Assert.Equal("C:\\p\\a.package", service.GetSwitchArgumentParameter("InstallPackage"));
            // A switch without "=" yields an empty string rather than null.
            Assert.Equal(string.Empty, service.GetSwitchArgumentParameter("UpdateOk"));
        }

        [Fact]
        public void FileNameIsTheFirstArgumentThatIsNoSwitch()
        {
            Assert.Equal("project.wap", Start("/UpdateOk", "project.wap").FileName);
            // With no non-switch argument, FileName is empty rather than null.
            Assert.Equal(string.Empty, Start("/UpdateOk").FileName);
        }

        [Fact]
        public void FirstArgumentIsPackageOnlyForAPackageFile()
        {
            Assert.True(Start("a.package", "/x").FirstArgumentIsPackage());
            // Only the first argument counts, so a package file given second does not.
            Assert.False(Start("/x", "a.package").FirstArgumentIsPackage());
            Assert.False(Start().FirstArgumentIsPackage());
        }
    }
}
