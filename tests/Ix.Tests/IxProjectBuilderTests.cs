using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using Cinch;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Data;
using Neo.ApplicationFramework.AutomationExtensions.Automation.Services;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Naming;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.IO;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.IxDeviceTypePlugin;
using TelriRa.IxDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Script;
using TelriRa.IxDeviceTypePlugin.Tags.Private;
using Xunit;

namespace Ix.Tests
{
    /// <summary>
    /// The iX builder (build, deploy, retrieve) against a fake iX Developer: an in-process IProjectService handed to the
    /// builder through the plug-in's own IIxApiService.
    /// </summary>
    public sealed class IxProjectBuilderTests : IDisposable
    {
        /// <summary>
        /// Not created here. The builder may or may not create it, hence the existence check in
        /// Dispose.
        /// </summary>
        private readonly string m_ProjectPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Fake<IIxBuildable> m_Panel;
        private readonly Fake<IProjectService> m_Ix;
        private readonly Fake<IMessageService> m_Messages = new Fake<IMessageService>();
        private readonly IBuilder m_Builder;
        private string m_FilePath = Path.Combine("Panel", "Panel.neo");
        /// <summary>
        /// Collects the handlers the builder subscribes through the API fake, so the fake iX
        /// Developer can raise them.
        /// </summary>
        private EventHandler<DeployResult> m_TransferCompleted;
        /// <summary>
        /// Each test sets the outcome of the next transfer. Null means no callback is raised at
        /// all.
        /// </summary>
        private DeployResult m_Transfer = new DeployResult { Success = true };

        public IxProjectBuilderTests()
        {
            // An empty list, because null would stand for no external tools collection at all.
            var device = new Fake<IIxDevice>(c => c.MethodName == "get_ExternalTools" ? new List<IExternalTool>() : null);
            m_Panel = new Fake<IIxBuildable>(c => Panel(c, device.Object));
            m_Ix = new Fake<IProjectService>(Ix);

            var properties = new Fake<IProjectPropertiesService>(c => c.MethodName == "get_ProjectPath" ? m_ProjectPath : null).Object;
            var channel = new Fake<IIxApiCommunicationChannel>(c => c.MethodName == "get_Service" ? m_Ix.Object : null).Object;
            var api = new Fake<IIxApiService>(c =>
            {
                if (c.MethodName == "add_TransferCompleted")
                {
                    m_TransferCompleted += (EventHandler<DeployResult>)c.Args[0];
                }

                // Every path resolves to the same channel, and that channel hands out the fake iX
                // Developer.
                return c.MethodName == "GetPluginCommunicationChannelFromPath" ? channel : null;
            }).Object;
            var logger = new Fake<ILoggerFacade>(c =>
            {
                if (c.MethodName == "TimeAction")
                {
                    ((System.Action)c.Args[0])();
                }

                return null;
            }).Object;

            m_Builder = new IxProjectBuilder(new Fake<IRepository<IPortalObject>>().Object, properties, logger,
                new Fake<IFileService>().Object, new Fake<IProtocolNegotiator>().Object,
                api, new IxNameService(new Fake<IUniqueNameCreator>().Object, properties), new Fake<IMessageBoxService>().Object, m_Messages.Object, new ISoftControlConnection[0],
                new Fake<ISolutionsService>().Object, new Fake<IIOService>().Object,
                new Fake<ISolutionBuilder>().Object, new Fake<IInstalledSoftwareService>().Object, new Fake<IIxExternalToolProvider>().Object, new NeoVariableAdapter(),
                new IxScriptObjectProvider(logger, api, new Fake<IDeviceResourceService>().Object, m_Messages.Object, new Fake<IUserSettings>().Object, properties));
        }

        public void Dispose()
        {
            if (Directory.Exists(m_ProjectPath))
            {
                Directory.Delete(m_ProjectPath, true);
            }
        }

        [Fact]
        public void DeployEndsWithTheTransferCallback()
        {
            m_Builder.DeployAsync("127.0.0.1", new IBuildable[] { m_Panel.Object }).Wait();

            Assert.Contains("Deploy 127.0.0.1 " + Path.Combine(m_ProjectPath, "Panel", "Output", "Project.zip"), m_Ix.Calls);
            // A message's level is its last argument, so this rules out any error message.
            Assert.DoesNotContain(m_Messages.Calls, c => c.EndsWith("Error"));
        }

        [Fact]
        public void RetrieveTakesTheProjectFileThatArrived()
        {
            m_Builder.RetrieveAsync("127.0.0.1", new IBuildable[] { m_Panel.Object }).Wait();

            // The panel is redirected to the file that arrived, in the same folder as its old
            // project file.
            Assert.Equal(Path.Combine("Panel", "Retrieved.neo"), m_FilePath);
        }

        [Fact]
        public void FailedTransferIsReported()
        {
            m_Transfer = new DeployResult { Success = false };

            m_Builder.DeployAsync("127.0.0.1", new IBuildable[] { m_Panel.Object }).Wait();

            Assert.Contains("AddMessage Deploy " + Texts.DeployFailedMessage + " Error", m_Messages.Calls);
        }

        [Fact]
        public void RetrieveWithoutCallbackEndsAsFailed()
        {
            m_Transfer = null;
            // The timeout is static, so it is restored in finally. Tests of one class do not run
            // in parallel under xUnit.
            var timeout = IxProjectBuilder.s_transferTimeout;
            IxProjectBuilder.s_transferTimeout = TimeSpan.FromMilliseconds(100);
            try
            {
                m_Builder.RetrieveAsync("127.0.0.1", new IBuildable[] { m_Panel.Object }).Wait();
            }
            finally
            {
                IxProjectBuilder.s_transferTimeout = timeout;
            }

            Assert.Contains("AddMessage Retrieve " + Texts.RetrieveFailedMessage + " Error", m_Messages.Calls);
        }

        private object Panel(IMethodCallMessage call, IIxDevice device)
        {
            switch (call.MethodName)
            {
                case "get_Device":
                    return device;
                case "get_FilePath":
                    return m_FilePath;
                case "set_FilePath":
                    m_FilePath = (string)call.Args[0];
                    return null;
                default:
                    return null;
            }
        }

        private object Ix(IMethodCallMessage call)
        {
            switch (call.MethodName)
            {
                case "BuildProject":
                    return Task.FromResult(true);
                case "GetLoadedProject":
                    // The loaded project is the panel's file under the project folder, built from
                    // the current m_FilePath.
                    return new ProjectDto { ProjectPath = Path.Combine(m_ProjectPath, m_FilePath) };
                case "RetrieveProject":
                    // The second argument is taken as the target folder. After the retrieved file
                    // is written, the call goes on as a transfer and raises the same callback.
                    File.WriteAllText(Path.Combine((string)call.Args[1], "Retrieved.neo"), string.Empty);
                    goto case "Deploy";
                case "Deploy":
                    // Read now so the callback uses the handlers and outcome as they are at the
                    // time of the call.
                    var completed = m_TransferCompleted;
                    var transfer = m_Transfer;
                    if (transfer != null)
                    {
                        // Raised on another thread after the call has returned, as a real transfer
                        // would be. With no outcome the builder has to give up through its
                        // timeout.
                        Task.Run(() => completed(this, transfer));
                    }

                    return null;
                default:
                    return null;
            }
        }
    }
}
