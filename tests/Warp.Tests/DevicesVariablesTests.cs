/*
 * Tests the device catalogue, resource paths, the connection-type rule, overwriting a struct
 * member, dirty tracking and the round trip of variables through an .xlsx sheet. Interfaces are
 * answered by the nested Fake<T>, a RealProxy that returns what With set for a member name, or
 * else a default. XmlSerialization gives the catalogue plain XmlSerializer reads and writes,
 * including creating folders when a device is saved. Tests that write to disk delete their
 * temporary folder or file in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Practices.Prism.Logging;
using Portal.Api.Contract;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.ConnectionRules.Private;
using TelriRa.AutomationPortal.Devices;
using TelriRa.AutomationPortal.Devices.Private;
using TelriRa.AutomationPortal.Excel;
using TelriRa.AutomationPortal.IO.Private;
using TelriRa.AutomationPortal.Variables;
using TelriRa.AutomationPortal.Variables.Interfaces;
using TelriRa.AutomationPortal.Variables.Services;
using TelriRa.AutomationPortal.Variables.ViewModels;
using TelriRa.AutomationPortal.Variables.ViewModels.Contexts;
using TelriRa.Common.Dialogs.Interfaces;
using TelriRa.CommonSystemServices.IO;
using Xunit;

namespace Warp.Tests
{
    /// <summary>
    /// Device catalogue, resource paths, connection rules, dirty tracking and the variables' Excel sheet.
    /// (Upgrades, the EtherCAT rule and IO pins take IPortalObject, whose WPF members Mono cannot load: followed through the code.)
    /// </summary>
    public class DevicesVariablesTests
    {
        [Fact]
        public void DeviceCatalogueLoadsDeviceFilesFindsTheHighestVersionAndSavesANewDeviceAmongTheCustomOnes()
        {
            // Creates <temp>/<guid>/std and keeps the parent, so the standard and custom folders
            // share one root that the finally block deletes.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "std")).Parent.FullName;
            try
            {
                var serializer = new XmlSerialization();
                foreach (var version in new[] { "1.0", "2.0" })
                {
                    // Two versions of the same device, "Pump" 1.0 and 2.0, each in its own file.
                    using (var file = File.Create(Path.Combine(folder, "std", "Pump" + version + ".warpdevice.xml")))
                    {
                        serializer.Serialize(file, new Device { Name = "Pump", Version = version });
                    }
                }

                // With sets property answers, because Fake strips "get_" from getter names.
                var resources = new Fake<IDeviceResourceService>().With("ResourcePath", Path.Combine(folder, "std")).With("CustomDevicesResourcePath", Path.Combine(folder, "custom"));
                var provider = new DeviceProvider(new FileService(), resources.Object, new Logger(), null, serializer);
                var service = new DeviceService(new Logger(), serializer, Enumerable.Empty<IDeviceLocalizer>(), new IDeviceProvider[] { provider }, new Fake<IDeviceInformationProvider>().Object, resources.Object);

                // GetByName returns the highest version, GetAll lists both versions, and Get uses
                // a "Name|Version" key that is still unknown here.
                Assert.Equal("2.0", service.GetByName("Pump").Version);
                Assert.Equal(2, service.GetAll().Count());
                Assert.Null(service.Get("Valve|1.0"));

                // Saved into the custom path under its name without a version; SerializeAsync
                // creates the missing custom folder.
                service.SaveDeviceAsync(new Device { Name = "Valve", Version = "1.0" }).Wait();
                Assert.Equal(Path.Combine(folder, "custom", "Valve.warpdevice.xml"), service.Get("Valve|1.0").DeviceFilePath);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ResourcePathsWithAppPrefixAreAbsoluteOthersBesideTheDeviceFile()
        {
            var service = new DeviceResourceService(null, null, null);
            var device = new Device { DeviceFilePath = Path.Combine("devs", "pump", "pump.warpdevice.xml") };

            // An "APP:" path loses the prefix and is used as it is; a plain name resolves into the
            // device file's folder.
            Assert.Equal(Path.Combine("c", "img.png"), service.GetAbsoluteResourcePath("APP:" + Path.Combine("c", "img.png"), device));
            Assert.Equal(Path.Combine("devs", "pump", "img.png"), service.GetAbsoluteResourcePath("img.png", device));
        }

        [Fact]
        public void ConnectionTypeRuleJudgesSignalConnectorsOnly()
        {
            var rule = new ConnectionTypeIsValidRule();

            // The same type on both ends is valid, OnOff to Analog is allowed, and Serial to OnOff
            // is refused.
            Assert.True(rule.IsConnectionValid(Connector("EN"), Connector("EN")));
            Assert.True(rule.IsConnectionValid(Connector("OnOff"), Connector("Analog")));
            Assert.False(rule.IsConnectionValid(Connector("Serial"), Connector("OnOff")));
        }

        [Fact]
        public void OverwritingAStructMemberReplacesItInTheStructAndInItsContext()
        {
            NoWpfBindings.Install();
            var model = new StructVariable { Name = "Pump" };
            model.Variables.Add(new StandardVariable { Name = "Speed", Type = "INT" });
            // The context wraps the model; AddVariablesSorted fills its view models from the
            // model's variables.
            var context = new StructVariableContext(model, null);
            context.AddVariablesSorted(model.Variables);
            var imported = new StandardVariable { Name = "Speed", Type = "INT", Comment = "rpm" };

            // Returns a new view model; both the model's list and the context's list must now hold
            // the imported variable.
            var overwritten = context.OverwriteVariable(context.Variables.Single(), imported);

            Assert.Same(imported, model.Variables.Single());
            Assert.Same(overwritten, context.Variables.Single());
        }

        [Fact]
        public void DirtyServiceIsDirtyWhileAnObjectIsSetAndTellsWhenThatChanges()
        {
            var service = new DirtyService(new Fake<TelriRa.AutomationPortal.Api.Logging.ILoggerFacade>().Object);
            var changes = new List<bool>();
            // Records IsDirty at each change event. Trace: Set(first) raises true; Set(second)
            // raises nothing; Reset(first) leaves second, so the service stays dirty;
            // Reset(second) raises false.
            EventHandler handler = (s, e) => changes.Add(service.IsDirty);
            service.IsDirtyChanged += handler;
            var first = new object();
            var second = new object();

            service.Set(first);
            service.Set(second);
            service.Reset(first);
            Assert.True(service.IsDirty);
            service.Reset(second);

            Assert.False(service.IsDirty);
            Assert.Equal(new[] { true, false }, changes);
            // Keeps the handler referenced until the asserts have run.
            GC.KeepAlive(handler);
        }

        [Fact]
        public void VariablesExportedToExcelAreReadBackFromTheVariablesSheetWithEveryColumn()
        {
            // A unique .xlsx path in the temp folder, deleted in finally.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                var excel = new ExcelService(null);
                var variables = new[]
                {
                    new StandardVariable { Name = "Speed", Type = "REAL", IOAddress = "Node.Slot.1", VariableMax = 50, Gain = 2, Comment = "rpm", IsScalable = true, InitialValue = "5" },
                    new StandardVariable { Name = "Run", Type = "BOOL" },
                };
                // The dialog reports success and returns the path, so the export writes straight
                // to that file.
                var dialog = new Fake<ISaveFileDialog>().With("ShowDialog", true).With("FileName", path);
                // The context's full name becomes the context name on every exported row.
                var context = new Fake<IVariableContext>().With("FullName", "Pump");
                new VariablesToExcelExporterService(dialog.Object, new ExcelVariablesHelper(), excel, new Fake<IProcessService>().Object)
                    .ExportToExcel(variables.Select(v => new VariableViewModel(v, context.Object)));

                // Reads the variables sheet by the helper's columns and makes one StandardVariable
                // for each row.
                var read = excel.Import(path, ExcelVariablesHelper.VariablesWorksheetName, ExcelVariablesHelper.Columns, () => new StandardVariable()).ToList();

                Assert.Equal(new[] { "Speed", "Run" }, read.Select(v => v.Name));
                Assert.Equal(new[] { "Pump", "Pump" }, read.Select(v => v.ContextFullName));
                Assert.Equal("REAL", read[0].Type);
                Assert.Equal("Node.Slot.1", read[0].IOAddress);
                Assert.Equal(50, read[0].VariableMax);
                Assert.Equal(2, read[0].Gain);
                Assert.Equal("rpm", read[0].Comment);
                Assert.True(read[0].IsScalable);
                Assert.Equal("5", read[0].InitialValue);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static IConnector Connector(string type)
        {
            // Type and Name both answer the given string.
            return new Fake<IConnector>().With("Type", type).With("Name", type).Object;
        }

        /// <summary>A stand-in object for an interface: members answer what <see cref="With"/> set, else their default.</summary>
        private sealed class Fake<T> : RealProxy, IRemotingTypeInfo
        {
            /// <summary>
            /// Keyed by member name; getter values are stored without the "get_" prefix.
            /// </summary>
            private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

            public Fake()
                : base(typeof(T))
            {
            }

            /// <summary>
            /// Calls on the returned proxy all reach Invoke below.
            /// </summary>
            public T Object => (T)GetTransparentProxy();

            public string TypeName { get; set; }

            public Fake<T> With(string member, object value)
            {
                m_Values[member] = value;
                return this;
            }

            /// <summary>
            /// Lets the proxy be cast to T or to any interface that T inherits.
            /// </summary>
            public bool CanCastTo(Type fromType, object o) => fromType.IsAssignableFrom(typeof(T));

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Equals compares the proxy by reference, and GetHashCode uses the Fake's own
                // hash, so proxies behave as distinct objects in collections.
                if (call.MethodName == nameof(Equals) || call.MethodName == nameof(GetHashCode))
                {
                    var result = call.MethodName == nameof(Equals) ? (object)ReferenceEquals(GetTransparentProxy(), call.InArgs[0]) : GetHashCode();
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }

                // Methods are matched by name alone, so overloads and arguments make no difference
                // to the answer.
                var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                if (!m_Values.TryGetValue(name, out var value))
                {
                    // Unset members give the default: zero-like values for value types, and null
                    // for reference types and void.
                    value = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                }

                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Drops every log message.
        /// </summary>
        private sealed class Logger : ILoggerFacade
        {
            public void Log(string message, Category category, Priority priority)
            {
            }
        }

        /// <summary>The portal's serialization (XmlSerializer of the model) for the types the device catalogue reads and writes.</summary>
        private sealed class XmlSerialization : IExtraTypesImportingSerializationService
        {
            /// <summary>
            /// A new XmlSerializer for the declared type on every call.
            /// </summary>
            public void Serialize<T>(Stream stream, T value) => new XmlSerializer(typeof(T)).Serialize(stream, value);

            public void Serialize(Type type, Stream stream, object value) => new XmlSerializer(type).Serialize(stream, value);

            public T Deserialize<T>(Stream stream) => (T)new XmlSerializer(typeof(T)).Deserialize(stream);

            public object Deserialize(Type type, Stream stream) => new XmlSerializer(type).Deserialize(stream);

            /// <summary>
            /// Only the stream members and SerializeAsync to a path work; every other member throws
            /// NotSupportedException.
            /// </summary>
            public Task SerializeAsync<T>(Stream stream, T value) => throw new NotSupportedException();

            public void Serialize<T>(string filePath, T value) => throw new NotSupportedException();

            public Task SerializeAsync<T>(string filePath, T value)
            {
                // Creates a missing folder first, such as the custom-devices folder on the first
                // save.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (var file = File.Create(filePath))
                {
                    Serialize(file, value);
                }

                return Task.CompletedTask;
            }

            public object Deserialize(Type type, string text) => throw new NotSupportedException();

            public Task<T> DeserializeAsync<T>(Stream stream) => throw new NotSupportedException();

            public T Deserialize<T>(string filePath) => throw new NotSupportedException();

            public Task<T> DeserializeAsync<T>(string filePath) => throw new NotSupportedException();
        }
    }
}
