/*
 * Runs scripts through ScriptService with one provider that supplies a Plc script object. The
 * runner is checked on three points: script code can call Plc and read added properties; the
 * context passed to GetScriptRunner reaches Plc as ScriptContext; compile and run-time faults go
 * to IMessageService as warnings rather than exceptions. m_Messages is shared by every runner made
 * in one test, and xUnit builds a new instance for each test, so Calls starts empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.Common.Messages;
using Xunit;

namespace Api.Tests
{
    public class ScriptTests
    {
        public class Plc : ScriptObject
        {
            public readonly List<string> Imported = new List<string>();

            public void Import(string file)
            {
                // Appends "@" and ScriptContext so that a test can see which context the runner
                // passed.
                Imported.Add(file + "@" + ScriptContext);
            }
        }

        private class PlcProvider : IScriptObjectProvider
        {
            public Plc Last;

            public IScriptObject Provide()
            {
                // Each call makes a new Plc, and Last keeps it so the test can inspect the
                // instance the script used.
                return Last = new Plc { Name = "Plc" };
            }
        }

        private readonly PlcProvider m_Provider = new PlcProvider();
        private readonly Recorder<IMessageService> m_Messages = new Recorder<IMessageService>();

        public ScriptTests()
        {
            // The runner references Common.dll and the Contract dll by file name, as beside WARP.exe.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        private IScriptRunner Runner(object context)
        {
            // The logger's recorded calls are thrown away; only messages are checked.
            return new ScriptService(new[] { m_Provider }, new Recorder<ILoggerFacade>().Object, m_Messages.Object).GetScriptRunner(context);
        }

        [Fact]
        public void DeviceScriptRunsWithScriptObjectsAndProperties()
        {
            var runner = Runner("part");
            runner.AddScriptProperty("Suffix", "_1");
            // The script builds "Axis" + "_1" + ".xml" = "Axis_1.xml", and the context is "part".
            runner.RunScript("Plc.Import(\"Axis\" + Suffix + \".xml\");");

            Assert.Equal(new[] { "Axis_1.xml@part" }, m_Provider.Last.Imported);
            Assert.Empty(m_Messages.Calls);
        }

        [Fact]
        public void ScriptFilesArePartsOfTheScriptClass()
        {
            var file = Path.GetTempFileName();
            // The file declares a partial Dynamic class with Run and a helper, and uses Plc
            // without declaring it, so the runner's own part of that class has to supply Plc.
            File.WriteAllText(file, "namespace Dynamic { public partial class Dynamic { public void Run() { Plc.Import(Name()); } string Name() { return \"Io.xml\"; } } }");

            Runner("part").RunScript(new[] { file });

            Assert.Equal(new[] { "Io.xml@part" }, m_Provider.Last.Imported);
        }

        [Fact]
        public void ScriptFaultsAreReportedNotThrown()
        {
            // The first script fails to compile and the second compiles but throws, so Calls[0]
            // and Calls[1] follow that order.
            Runner(null).RunScript("Plc.Import(;");
            Runner(null).RunScript("throw new InvalidOperationException(\"boom\");");

            Assert.StartsWith("AddMessage Script error: Failed to compile script.", m_Messages.Calls[0]);
            Assert.StartsWith("AddMessage Execution error: System.InvalidOperationException: boom", m_Messages.Calls[1]);
            // The last argument logged for each AddMessage is the Warning severity.
            Assert.All(m_Messages.Calls, c => Assert.EndsWith(" Warning", c));
        }
    }
}
