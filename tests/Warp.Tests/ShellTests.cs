/*
 * Exercises shell services through xUnit facts, each building the real service directly and
 * supplying its collaborators from the nested Fake<T> proxy or from small hand-written classes.
 * Fake<T> answers interface calls from dictionaries filled by With and Throws, counts every call
 * by member name for the Calls assertions, and keeps subscribed handlers so that Raise can fire
 * them later. The messages fact reaches a private filter by reflection on an object whose
 * constructor never ran. The document fact starts an HttpListener on a free loopback port and
 * serves two JSON pages, so that the service's paging and caching are checked against real HTTP
 * requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Plugin;
using TelriRa.AutomationPortal.DocumentExplorer.Private;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.ExternalToolProjects;
using TelriRa.AutomationPortal.Main;
using TelriRa.AutomationPortal.Main.Private.Services;
using TelriRa.AutomationPortal.Messages.Private.ViewModels;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.RemoteControl.Vnc;
using TelriRa.AutomationPortal.Ribbon;
using TelriRa.CommonSystemServices.IO;
using TelriRa.Localization;
using Xunit;

namespace Warp.Tests
{
    /// <summary>Shell, backstage, selection, tool windows, user settings, VNC and external tool projects.</summary>
    public class ShellTests
    {
        [Fact]
        public void FirstRunUserSettingsGetALegalRootAndAnswerTheDefault()
        {
            // Every GetXDocument call on the file service throws FileNotFoundException, and the
            // settings object has to get through construction despite it.
            var files = new Fake<IFileService>().Throws("GetXDocument", new FileNotFoundException());

            // The directory service Fake answers every member with its default, which is null or
            // zero.
            var settings = new TelriRa.AutomationPortal.UserSettings.UserSettings(new Fake<IDirectoryService>().Object, files.Object);

            // Nothing could be read, so GetPropertyOrDefault must give back the supplied fallback
            // and GetProperty must give null.
            Assert.Equal("default", settings.GetPropertyOrDefault("NewsUrl", "default"));
            Assert.Null(settings.GetProperty("NewsUrl"));
        }

        [Fact]
        public void TheBackstageOpensTheStartStageAndOpenAsyncEndsWhenItCloses()
        {
            var backstage = new BackstageService();
            var stages = new List<string>();
            // Records stage names in the order the OpenStage event raises them.
            backstage.OpenStage += (s, e) => stages.Add(e.StageName);

            // OpenStartStage must raise OpenStage with the new-project action name, which is the
            // first expected entry below.
            backstage.OpenStartStage();
            // The task is kept to show that OpenAsync ends only when the backstage closes, not
            // when the stage opens.
            Task saved = backstage.OpenAsync(BackstageStageNames.SaveProject);

            Assert.Equal(new[] { ApplicationTexts.NewProjectAction, BackstageStageNames.SaveProject }, stages);
            Assert.False(saved.IsCompleted);
            backstage.Close();
            Assert.True(saved.IsCompleted);
        }

        [Fact]
        public void TheGlobalSelectionFollowsTheRegionThatSelectedOrWasActivatedLast()
        {
            var workspace = new Fake<IRegionalSelectionService>();
            var plugin = new Fake<IRegionalSelectionService>();
            var global = new GlobalSelectionService(new[] { workspace.Object, plugin.Object });
            int changes = 0;
            global.SelectionChanged += (s, e) => changes++;

            // A SelectionChanged from the plugin region makes the global service read that
            // region's PrimarySelection once. The Fake has no value set, so it answers null.
            plugin.Raise("SelectionChanged");
            // The workspace's IsActive still answers false by default, so this event must not read
            // the workspace. Its PrimarySelection count is still zero until the next step.
            workspace.Raise("IsActiveChanged");
            Assert.Null(global.PrimarySelection);
            Assert.Equal(1, plugin.Calls("PrimarySelection"));

            // With sets IsActive to true on the same Fake and returns it, so this event makes the
            // workspace the source and its PrimarySelection is read once.
            workspace.With("IsActive", true).Raise("IsActiveChanged");
            Assert.Null(global.PrimarySelection);
            Assert.Equal(1, workspace.Calls("PrimarySelection"));
            // SelectionChanged fires twice in all: once for the plugin's selection and once for
            // the workspace's activation, but not for the inactive event.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void AToolWindowStateChangeIsToldOnceAndOnlyForItsWindow()
        {
            var service = new DockingToolWindowStateService();
            var log = new StateLog();
            service.ToolWindowStateChanged += log.Add;

            service.UpdateState(ToolWindowType.Messages, true);
            // Repeating the same state must raise no second event.
            service.UpdateState(ToolWindowType.Messages, true);
            // This update leaves Variables closed and raises nothing, so the log holds only the
            // first Messages change.
            service.UpdateState(ToolWindowType.Variables, false);

            Assert.True(service.IsMessagesOpen);
            Assert.False(service.IsVariablesOpen);
            Assert.Equal(ToolWindowType.Messages, Assert.Single(log.Types));
        }

        [Fact]
        public void CriticalMessagesAndUserErrorsAreCountedAndFilteredWithTheErrors()
        {
            // The messages pane's filter (its constructor makes a WPF collection view, which Mono lacks).
            var model = (MessagesViewModel)FormatterServices.GetUninitializedObject(typeof(MessagesViewModel));
            // Because the constructor never ran, every field is at its default. showErrors is
            // switched on by reflection so that the filter is asked with errors shown.
            typeof(MessagesViewModel).GetField("showErrors", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, true);
            // MessageFilter is private, so it is called through MethodInfo.Invoke with a single
            // message argument.
            var filter = typeof(MessagesViewModel).GetMethod("MessageFilter", BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var level in new[] { TelriRa.Common.Messages.LogLevel.Critical, TelriRa.Common.Messages.LogLevel.UserError })
            {
                // Each message is a Fake whose LogLevel getter answers the given level. ErrorCount
                // starts at zero on the uninitialized object, so the 2 asserted below comes from
                // these two filter calls, one Critical and one UserError.
                Assert.True((bool)filter.Invoke(model, new object[] { new Fake<TelriRa.Common.Messages.IMessage>().With("LogLevel", level).Object }));
            }

            Assert.Equal(2, model.ErrorCount);
            Assert.Equal(0, model.InformationCount);
        }

        [Fact]
        public void VncConnectsToTheFirstAddressThatAnswersElseToTheFirstGiven()
        {
            var reachable = new HashSet<string> { "127.0.0.3" };
            // The second argument answers whether an address is reachable. HashSet.Contains serves
            // as that check, so clearing the set makes every address unreachable.
            var vnc = new VncService(null, reachable.Contains);

            Assert.Equal("127.0.0.3", vnc.SelectActiveIpAddress(new[] { "", "127.0.0.2", "127.0.0.3" }));
            reachable.Clear();
            Assert.Equal("127.0.0.2", vnc.SelectActiveIpAddress(new[] { null, "127.0.0.2", "127.0.0.3" }));
            Assert.Null(vnc.SelectActiveIpAddress(null));
        }

        [Fact]
        public async Task ExternalToolProjectsAreSavedAsInEveryToolAndNeedSavingWhenAnyToolSaysSo()
        {
            // SaveOpenProjectAsAsync has to answer a completed task, because Fake returns null for
            // an unset reference type and awaiting a null Task throws.
            var clean = new Fake<IApiCommunicationChannel>().With("SaveOpenProjectAsAsync", Task.CompletedTask);
            // IsSaveRequiredInOpenProjects answers false on the clean tool by default and true on
            // the dirty one.
            var dirty = new Fake<IApiCommunicationChannel>().With("SaveOpenProjectAsAsync", Task.CompletedTask).With("IsSaveRequiredInOpenProjects", true);
            IExternalToolProjectsService service = new ExternalToolProjectsService(new[] { clean.Object, dirty.Object });

            // One tool that needs saving makes the whole service need saving. With only the clean
            // tool, it does not.
            Assert.True(service.IsSaveAllRequired());
            Assert.False(new ExternalToolProjectsService(new[] { clean.Object }).IsSaveAllRequired());

            // Each tool gets exactly one save-as call, whatever its own save state.
            await service.SaveAllAs("old", "new");
            Assert.Equal(1, clean.Calls("SaveOpenProjectAsAsync"));
            Assert.Equal(1, dirty.Calls("SaveOpenProjectAsAsync"));
        }

        [Fact]
        public async Task DocumentsOfADeviceAreReadPageByPageOnceAndThenComeFromTheCache()
        {
            int port;
            // Listening on port 0 lets the system pick a free port, which is read and released so
            // that the HttpListener can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var requests = new List<string>();
            // The server answers two requests, one per page, and then ends. The first page reports
            // HitsEnd 2 of TotalHits 3, so the client must ask once more for the third document.
            Task server = Task.Run(async () =>
            {
                foreach (string page in new[] { "{'Hits':[{'Name':'a'},{'Name':'b'}],'HitsEnd':2,'TotalHits':3}", "{'Hits':[{'Name':'c'}],'HitsEnd':3,'TotalHits':3}" })
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    requests.Add(context.Request.Url.PathAndQuery);
                    // Single quotes keep the literals readable and are turned into double quotes
                    // here to make valid JSON.
                    byte[] body = Encoding.UTF8.GetBytes(page.Replace('\'', '"'));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // The base URL points at the local listener, and the API path becomes the request path
            // checked below.
            var store = new Fake<IStoreService>().With("WelderaUrl", $"http://127.0.0.1:{port}/").With("DocumentsApiPath", "dsdownload/document/");
            // The document context names one device, and its name shows up URL-encoded as D=Pump+2
            // in each request.
            var service = new DocumentService(new Fake<IGlobalSelectionService>().Object, null, new DocumentCache(null), store.Object, new Fake<ILoggerFacade>().Object)
            {
                DocumentContexts = new[] { new DocumentRequest("Pump 2") },
            };

            try
            {
                // The first update walks both pages and returns a, b and c in page order.
                Assert.Equal(new[] { "a", "b", "c" }, (await service.UpdateAsync()).Select(d => d.Name));
                // Awaiting the server shows it has served both pages and stopped, so any further
                // request would go unanswered.
                await server;
                // The second update returns the same names while the request count stays at two,
                // so the result must have come from the DocumentCache.
                Assert.Equal(new[] { "a", "b", "c" }, (await service.UpdateAsync()).Select(d => d.Name));
                Assert.Equal(2, requests.Count);
                // Only the path, the device parameter and the start of the S parameter are fixed.
                // The value of S is not checked.
                Assert.All(requests, r => Assert.StartsWith("/dsdownload/document/?D=Pump+2&S=", r));
            }
            finally
            {
                // Closing in finally frees the port even when an assertion fails.
                listener.Close();
            }
        }

        /// <summary>
        /// Collects the ToolWindowType of each state event in arrival order. Add's signature fits
        /// the event's handler type, so the method itself is subscribed.
        /// </summary>
        private sealed class StateLog
        {
            public List<ToolWindowType> Types { get; } = new List<ToolWindowType>();

            public void Add(object sender, ToolWindowStateEventArgs e) => Types.Add(e.ToolWindowType);
        }

        /// <summary>A stand-in object for an interface: members answer what <see cref="With"/> set (else their default),
        /// throw what <see cref="Throws"/> set; event handlers are kept and called by <see cref="Raise"/>.</summary>
        private sealed class Fake<T> : RealProxy
        {
            /// <summary>
            /// Return values by key. Property getters are keyed without their get_ prefix, so
            /// With("IsActive", …) answers get_IsActive.
            /// </summary>
            private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
            /// <summary>
            /// Exceptions by the same key. They take precedence over values and over event
            /// subscription.
            /// </summary>
            private readonly Dictionary<string, Exception> m_Exceptions = new Dictionary<string, Exception>();
            /// <summary>
            /// Combined handlers per event name, filled by add_ calls. A remove_ call takes the
            /// ordinary path and leaves these handlers in place.
            /// </summary>
            private readonly Dictionary<string, EventHandler> m_Handlers = new Dictionary<string, EventHandler>();
            /// <summary>
            /// Counts every call through the proxy, including subscriptions, Equals and
            /// GetHashCode, and including calls that throw.
            /// </summary>
            private readonly Dictionary<string, int> m_Calls = new Dictionary<string, int>();

            /// <summary>
            /// RealProxy needs the interface type to build the transparent proxy that Object hands
            /// out.
            /// </summary>
            public Fake()
                : base(typeof(T))
            {
            }

            /// <summary>
            /// Every access casts the same transparent proxy, and each call on it ends in Invoke.
            /// </summary>
            public T Object => (T)GetTransparentProxy();

            /// <summary>
            /// Returns this so that settings chain. A later With for the same member replaces the
            /// earlier value.
            /// </summary>
            public Fake<T> With(string member, object value)
            {
                m_Values[member] = value;
                return this;
            }

            public Fake<T> Throws(string member, Exception exception)
            {
                m_Exceptions[member] = exception;
                return this;
            }

            /// <summary>
            /// Handlers get the proxy as sender and EventArgs.Empty. An event that nobody
            /// subscribed to is ignored.
            /// </summary>
            public void Raise(string eventName)
            {
                if (m_Handlers.TryGetValue(eventName, out EventHandler handler))
                {
                    handler(Object, EventArgs.Empty);
                }
            }

            /// <summary>
            /// A member that was never called counts as zero.
            /// </summary>
            public int Calls(string member) => m_Calls.TryGetValue(member, out int n) ? n : 0;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Only the get_ prefix is stripped. add_ and set_ names keep theirs.
                string name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
                // Counting comes before the exception check, so a call that throws is still
                // counted.
                m_Calls[name] = Calls(name) + 1;
                if (m_Exceptions.TryGetValue(name, out Exception exception))
                {
                    // A ReturnMessage built from an exception makes the proxy throw it to the
                    // caller.
                    return new ReturnMessage(exception, call);
                }

                if (name.StartsWith("add_"))
                {
                    // TryGetValue leaves handlers null when the event has none yet, and null plus
                    // a delegate is that delegate.
                    m_Handlers.TryGetValue(name.Substring(4), out EventHandler handlers);
                    // The argument is cast to EventHandler, so only events of that delegate type
                    // can be subscribed.
                    m_Handlers[name.Substring(4)] = handlers + (EventHandler)call.InArgs[0];
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }

                object value;
                // Equals and GetHashCode also pass through the proxy. Equals is true only for the
                // same proxy, and the hash is the Fake's own, so the proxy behaves as a stable
                // key.
                if (call.MethodName == nameof(GetHashCode) || call.MethodName == nameof(Equals))
                {
                    value = call.MethodName == nameof(Equals) ? (object)ReferenceEquals(GetTransparentProxy(), call.InArgs[0]) : GetHashCode();
                }
                else if (!m_Values.TryGetValue(name, out value))
                {
                    // An unset member answers its default: a new zero value for value types, such
                    // as false, 0 or the first enum value, and null for reference types and void.
                    var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                    value = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                }

                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
