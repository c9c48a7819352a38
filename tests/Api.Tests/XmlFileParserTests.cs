/*
 * Checks XmlFileParser on temp files: names are read from marked lines, and the "%?", "%#" and
 * "%##" placeholders are filled with property values. Each fill is written to a new file whose
 * path is returned, and the source file stays unchanged.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.CoDeSysDeviceTypePlugin.AutomationSolution;
using Xunit;

namespace Api.Tests
{
    public class XmlFileParserTests
    {
        private static XmlFileParser Parser(string text)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return new XmlFileParser { FilePath = path };
        }

        private static readonly SolutionProperty[] Properties =
        {
            new SolutionProperty { Name = "Speed", Value = "40" },
            new SolutionProperty { Name = "MaxSpeed", Value = "90" },
        };

        [Fact]
        public void PropertiesAreReadFromTitlesOnTheLineAfterAMarker()
        {
            // Only the line directly after the "%s" marker counts, so the "Other" title one line
            // further down is skipped; the name is the part before "_QXZ".
            var parser = Parser("<pou>\n  <text>%s\n    <var title=\"Speed_QXZ X\"/>\n    <var title=\"Other_QXZ X\"/>\n  </text>\n</pou>");

            Assert.Equal(new[] { "Speed" }, parser.GetProperties().Select(p => p.Name));
        }

        [Fact]
        public void PlaceholdersAreFilledInACopy()
        {
            // "%?" after a property name is replaced by its value: Speed gives 40 and MaxSpeed
            // gives 90.
            var xml = XElement.Load(Parser("<pou><body><st>Speed%? := 1;</st></body><init>MaxSpeed%?</init></pou>").SetProperties(Properties.ToList()));
            var text = Parser("v := MaxSpeed%#; w := Speed%#;");
            var screen = Parser("<Screen Text=\"MaxSpeed%##\"/>");

            Assert.Equal("40 := 1;", (string)xml.Element("body").Element("st"));
            Assert.Equal("90", (string)xml.Element("init"));
            // "%#" is replaced in plain text.
            Assert.Equal("v := 90; w := 40;", File.ReadAllText(text.ReplaceTextInFile(Properties)));
            // The source file is left as it was.
            Assert.Equal("v := MaxSpeed%#; w := Speed%#;", File.ReadAllText(text.FilePath));
            // "%##" is replaced in screen XAML.
            Assert.Equal("<Screen Text=\"90\"/>", File.ReadAllText(screen.SetPropertiesInScreenXaml(Properties)));
        }
    }
}
