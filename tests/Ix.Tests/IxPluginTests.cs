using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cinch;
using CommunicationServer.Protocols.Interfaces.Events;
using Portal.Api.Contract;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using TelriRa.IxDeviceTypePlugin;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Import;
using TelriRa.IxDeviceTypePlugin.ProjectTransfer;
using TelriRa.IxDeviceTypePlugin.Tags.Private;
using TelriRa.IxDeviceTypePlugin.Transfer.Transfer.Data;
using TelriRa.IxDeviceTypePlugin.Transfer.Transfer.SocketClient;
using Xunit;

namespace Ix.Tests
{
    /// <summary>
    /// The iX plug-in's services that run without iX Developer: import, names, tags, string templates, iX's window
    /// settings, the scan for panels (on loopback only) and opening a project where iX Developer is not installed.
    /// </summary>
    public sealed class IxPluginTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so every test has its own folder.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly IProjectPropertiesService m_Properties;
        /// <summary>
        /// Relative to the project path. The Buildable fake reads it and its FilePath setter
        /// overwrites it.
        /// </summary>
        private string m_FilePath = Path.Combine("Panel", "Panel.neo");

        public IxPluginTests()
        {
            Directory.CreateDirectory(m_Folder);
            // The project path is the test folder and the object name prefix is "P_". All other
            // members answer null or the default.
            m_Properties = new Fake<IProjectPropertiesService>(c => c.MethodName == "get_ProjectPath" ? m_Folder : (object)(c.MethodName == "get_ObjectNamePrefix" ? "P_" : null)).Object;
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void ImporterTakesIxProjectFilesOnly()
        {
            var importer = new IxProjectImporter(new FileService(), m_Properties);

            // The choice rests on the extension alone; neither file exists.
            Assert.True(importer.CanImport(Path.Combine(m_Folder, "Line.neo")));
            Assert.False(importer.CanImport(Path.Combine(m_Folder, "Line.project")));
        }

        [Fact]
        public void NameServiceStripsTheProjectPrefix()
        {
            var names = new IxNameService(new Fake<TelriRa.AutomationPortal.Api.Naming.IUniqueNameCreator>().Object, m_Properties);

            // Only the project's own "P_" is removed. Another prefix stays, and null passes
            // through as null.
            Assert.Equal(new[] { "Controller1", "Q_Controller2", null }, new[] { "P_Controller1", "Q_Controller2", null }.Select(names.GetNameWithoutPrefix));
        }

        [Fact]
        public void OpeningWithoutIxInstalledEndsInTheToolsOwnError()
        {
            // Every member answers its default, which stands for iX Developer not being installed.
            // Open must then fail with the tool's own exception.
            IIxStartable notInstalled = new Fake<IIxStartable>().Object;
            var api = new IxApiService(new Fake<IMessageService>().Object, new Fake<IMessageBoxService>().Object, notInstalled, m_Properties,
                new Fake<IDirectoryService>().Object, new Fake<ILoggerFacade>().Object);
            var tool = new IxExternalTool(Buildable(), m_Properties, new Fake<IUserSettings>().Object, api, notInstalled);

            Assert.Throws<OpenExternalToolException>(() => tool.Open());
        }

        [Fact]
        public void VariableAdapterFlattensArraysAndStructsOfIxVariables()
        {
            var motor = new StructVariable { Name = "Motor", Ix = true };
            motor.Variables.Add(new StandardVariable { Name = "Speed", Type = "INT", Ix = true });
            var axis = new StructArrayVariable { Name = "Axis", Ix = true, LowerBorder = 0, UpperBorder = 1 };
            axis.Variables.Add(new StandardVariable { Name = "Pos", Type = "REAL", Ix = true });
            var variables = new Variable[]
            {
                new StandardVariable { Name = "Start", Type = "BOOL", Ix = true },
                new StandardVariable { Name = "Local", Type = "BOOL" },
                new ArrayVariable { Name = "Temp", BaseType = "INT", Ix = true, LowerBorder = 1, UpperBorder = 2 },
                axis,
                motor
            };

            var flat = new NeoVariableAdapter().GetStandardVariables(variables).Select(v => v.FullName + "@" + v.FullAddress);

            // Arrays come first, then arrays of structs, then structs, then plain variables, and
            // "Local" is dropped because it is not an iX variable. Borders are inclusive, so 1..2
            // gives two elements. Names use "_index" and "::" where addresses use "[index]" and
            // ".".
            Assert.Equal(new[] { "Temp_1@Temp[1]", "Temp_2@Temp[2]", "Axis_0::Pos@Axis[0].Pos", "Axis_1::Pos@Axis[1].Pos", "Motor::Speed@Motor.Speed", "Start@Start" }, flat);
        }

        [Fact]
        public void StringTemplateGetsTheIxProjectFile()
        {
            var provider = new IxStringVariableProvider(m_Properties);

            Assert.Equal("open " + Path.Combine(m_Folder, m_FilePath), provider.ExpandVariables("open %command_ix_fully_qualified_file_path%", Buildable()));
            // An object that is not an iX buildable leaves the text unchanged.
            Assert.Equal("%COMMAND_IX_FULLY_QUALIFIED_FILE_PATH%", provider.ExpandVariables("%COMMAND_IX_FULLY_QUALIFIED_FILE_PATH%", new object()));
            // "$0" in the folder name checks that the path goes in literally and is not read as a
            // regex substitution of the whole match.
            m_FilePath = Path.Combine("Pa$0nel", "Panel.neo");
            Assert.Equal("open " + Path.Combine(m_Folder, m_FilePath), provider.ExpandVariables("open %command_ix_fully_qualified_file_path%", Buildable()));
        }

        [Fact]
        public void WindowSettingsFileGetsTheMinimumSize()
        {
            var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // On Unix, ApplicationData follows XDG_CONFIG_HOME, so the settings file lands in the
            // test folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_Folder);
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "iXDeveloper.WindowSettings.xml");
            try
            {
                // The bounds are left, top, right, bottom. The width of 110−10=100 is below 400,
                // so the right edge moves to 10+400=410. The height of 620−20=600 already meets
                // 300 and stays.
                File.WriteAllText(file, "<Settings><PortalSettings MainWindowBounds='10,20,110,620'/></Settings>");

                new SetIxWindowSizeSettings().SetMinWindowSize(400, 300);

                Assert.Equal("10,20,410,620", XDocument.Load(file).Root.Element("PortalSettings").Attribute("MainWindowBounds").Value);
            }
            finally
            {
                File.Delete(file);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }

        [Fact]
        public async Task ScanReadsTheReplyOfAPanelOnLoopback()
        {
            // Port 0 lets the system pick a free port, which the client then sends to.
            using (var panel = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var client = new UdpSocketClient(false) { SendPort = ((IPEndPoint)panel.Client.LocalEndPoint).Port };
                IUdpClientService service = client;
                var reply = new TaskCompletionSource<string>();
                // TrySetResult, so a second reply does not throw.
                service.ConnectedTerminalReply += (sender, e) => reply.TrySetResult((string)((ObjectEventArgs)e).Object);
                service.Open();
                try
                {
                    service.SendCommand(Constants.Udp.ConnectedTerminalsReplay, IPAddress.Loopback.ToString());
                    var request = await panel.ReceiveAsync();
                    Assert.Equal(Constants.Udp.ConnectedTerminalsReplay, Encoding.ASCII.GetString(request.Buffer));
                    // Fields separated by ";". The parser below reads the MAC address, hardware
                    // type and description from them.
                    var answer = Encoding.UTF8.GetBytes("ConnectedTerminals;127.0.0.1;00-11-22-33-44-55;iX T7A;Brand;T7A;Line+1;2.1");
                    await panel.SendAsync(answer, answer.Length, request.RemoteEndPoint);

                    // The 5-second limit makes the test fail instead of hanging when no reply
                    // event is raised.
                    Assert.Same(reply.Task, await Task.WhenAny(reply.Task, Task.Delay(5000)));
                    var info = UdpReplyParser.ParseTerminalInfo(reply.Task.Result);
                    Assert.Equal(new object[] { "00-11-22-33-44-55", "T7A", "Line+1", true }, new object[] { info.MacAddress, info.HardwareType, info.Description, info.SupportsStopCommunicationServer });
                }
                finally
                {
                    // Closed in finally so the client socket is released even when an assertion
                    // fails.
                    service.Close();
                }
            }
        }

        /// <summary>
        /// FilePath writes land in m_FilePath, so later reads and the test both see the new value.
        /// The extra types are interfaces the proxy may also be cast to.
        /// </summary>
        private IIxBuildable Buildable(params Type[] also)
        {
            return new Fake<IIxBuildable>(c =>
            {
                if (c.MethodName == "set_FilePath")
                {
                    m_FilePath = (string)c.Args[0];
                }

                return c.MethodName == "get_FilePath" ? m_FilePath : null;
            }, also).Object;
        }
    }
}
