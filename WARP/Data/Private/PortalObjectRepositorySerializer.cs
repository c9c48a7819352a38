/*
 * Saves the project's portal objects to a stream and loads them back, as one MEF-exported file in
 * the project save/load pipeline. Saving takes a snapshot of every object the repository
 * initializer holds, writes it, then clears the dirty state. Loading deserializes the objects
 * together with the names of devices that could not be resolved, then rebinds devices, external
 * tools, project file paths, issue registration, load-time mutations and cross-object links before
 * the repository is initialized. Connection objects then go to the first lifecycle handler that
 * supports their type, and the dirty state is reset only after all of these load-time steps.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.IO;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Data.Private.PortalObjectSerialization;
using TelriRa.AutomationPortal.Repository;
using TelriRa.AutomationPortal.Serialization;
using TelriRa.AutomationPortal.Devices;
using TelriRa.AutomationPortal.Devices.Private;
using TelriRa.AutomationPortal.DeviceVersionSelection;
using TelriRa.AutomationPortal.IO;
using TelriRa.Common.Application;
using Microsoft.Practices.Prism.Logging;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Exceptions;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.Localization;

#endregion

namespace TelriRa.AutomationPortal.Data.Private
{
    [Export(typeof (ISerializedFile))]
    internal class PortalObjectRepositorySerializer : ISerializedFile
    {
        private readonly IApplication                        _application;
        private readonly ILoggerFacade                       _logger;
        private readonly IExtraTypesImportingSerializationService  _serializationService;
        private readonly IDirtyService                       _dirtyService;
        private readonly IDeviceInformationProvider          _deviceInformationProvider;
        private readonly IRepositoryInitializer<IPortalObject> _repositoryInitializer;
        private readonly IExternalToolService                _externalToolService;
        private readonly IDeviceService                      _deviceService;
        private readonly IProjectPropertiesService           _projectPropertiesService;
        /// <summary>
        /// Holds the injected upgradeDeviceService; LoadAsync uses it only to set
        /// NewerDeviceVersionExists.
        /// </summary>
        private readonly IUpgradeDeviceService               _gsdVersionSelectionService;
        private readonly IEnumerable<IConnectionLifecycleHandler> _connectionLifecycleHandlers;
        private readonly IPortalObjectDeserializationService _deserializationService;
        private readonly IPortalObjectMutatorService           _portalObjectMutatorService;
        /// <summary>
        /// The issue and missing-devices services are resolved only on the first Value access
        /// inside LoadAsync, never during construction or saving.
        /// </summary>
        private readonly Lazy<IIssueService>                              _issueService;
        private readonly Lazy<IMissingDevicesService> _missingDevicesService;
        private const    int                                              PriorityValue = 1;
        /// <summary>
        /// Read once per instance from the brand texts; it is also the name written to the error
        /// log and to a LoadException.
        /// </summary>
        private readonly string _fileName = Brand.ApplicationBrandTexts.PortalObjectsFileName;

        [ImportingConstructor]
        public PortalObjectRepositorySerializer(IApplication                              application,
            ILoggerFacade                             logger,
            IExtraTypesImportingSerializationService        serializationService,
           IDirtyService      dirtyService,
            IDeviceInformationProvider            deviceInformationProvider,
            IRepositoryInitializer<IPortalObject>   repositoryInitializer ,
            IExternalToolService                  externalToolService,
            IDeviceService                        deviceService,
            IProjectPropertiesService             projectPropertiesService,
            IPortalObjectDeserializationService   deserializationService,
            IUpgradeDeviceService                 upgradeDeviceService,
            [ImportMany] IEnumerable<IConnectionLifecycleHandler>     connectionLifecycleHandlers,
            IPortalObjectMutatorService         portalObjectMutatorService,
            Lazy<IIssueService>                     issueService,
            Lazy<IMissingDevicesService>            missingDevicesService)
        {
            _application             = application;
            _logger                  = logger;
            _serializationService    = serializationService;
            _dirtyService            = dirtyService;
            _deviceInformationProvider    = deviceInformationProvider;
            _repositoryInitializer = repositoryInitializer;
            _externalToolService     = externalToolService;
            _deviceService           = deviceService;
            _projectPropertiesService = projectPropertiesService;
            _gsdVersionSelectionService = upgradeDeviceService;
            _connectionLifecycleHandlers  = connectionLifecycleHandlers;
            _deserializationService  = deserializationService;
            _portalObjectMutatorService =   portalObjectMutatorService;
            _issueService                = issueService;
            _missingDevicesService       = missingDevicesService;
        }

        public int Priority
        {
            get { return PriorityValue; }
        }

        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// The repository contents are copied into an array before serializing, so the serializer
        /// works on a fixed snapshot. The dirty state is reset only after SerializeAsync completes;
        /// if serialization throws, Reset is not reached and the repository stays dirty.
        /// </summary>
        public async Task SaveAsync(Stream stream)
        {
            _logger.Debug("Starting saving PortalObjects");

            var serializableEntryArray = new SerializablePortalObjectArray(_repositoryInitializer.GetAll().ToArray());

            await _serializationService.SerializeAsync(stream, serializableEntryArray);

            _dirtyService.Reset(_repositoryInitializer);
        }

        public async Task LoadAsync(Stream stream)
        {
            IPortalObject[] portalObjectArray;

            // Only SerializationException is translated below; any other exception from these
            // steps propagates unchanged, and the repository is then left uninitialized.
            try
            {
                IEnumerable<string> unresolvedDevices;

                (portalObjectArray, unresolvedDevices) =
                    await DeserializeAsync(stream);

                _missingDevicesService.Value.HandleMissingDevices(portalObjectArray, unresolvedDevices.ToList());

                for (int i = 0; i < portalObjectArray.Length; i++)
                {
                    var portalObject = portalObjectArray[i];

                    // Objects without a DeviceId skip device binding, update checks and external
                    // tools, but their sub-objects are still visited below.
                    if (portalObject.DeviceId != null)
                    {
                        portalObject.Device = _deviceService.Get(portalObject.DeviceId, true);

                        // This runs before the null check on Device, so the update flag is set
                        // even when the device lookup returned null.
                        portalObject.NewerDeviceVersionExists = _gsdVersionSelectionService.UpdatesExist(portalObject);

                        if (portalObject.Device != null)
                        {
                            _deviceInformationProvider.AddContextualInformation(portalObject.Device);

                            // External tools are registered only for objects that expose file
                            // paths and whose device was found, using a copy of those paths as the
                            // tool arguments.
                            if (portalObject is IHaveFilePaths portalObjectWithFilePath)
                            {
                                var args = new ExternalToolArgs
                                {
                                    Args = portalObjectWithFilePath.FilePaths.ToArray()
                                };

                                _externalToolService.AddExternalTools(portalObject, args);
                            }
                        }
                    }

                    // Add subairways and their devices.
                    if (portalObject is IHasSubPortalObjects subPortalObject)
                    {
                        // Sub-objects only get their Device bound; they receive no contextual
                        // information, update flag or external tools.
                        foreach (var subSubPortalObject in subPortalObject.SubPortalObjects)
                        {
                            if (subSubPortalObject.DeviceId != null)
                            {
                                subSubPortalObject.Device =
                                    _deviceService.Get(subSubPortalObject.DeviceId, true);
                            }
                        }
                    }
                }

                // Runs after every device has been bound, so each project file owner converts its
                // stored paths to absolute ones through the project properties service.
                foreach (var projectFileOwner in portalObjectArray.OfType<IProjectFileOwner>())
                    projectFileOwner.SetAbsolutProjectFilePaths(_projectPropertiesService);

                // Looks up a linked object by Id among the objects loaded here only; First throws
                // InvalidOperationException when no object has that Id, which is not caught by the
                // SerializationException handler.
                IPortalObject ResolveAssociatedObject(Guid id) => portalObjectArray.First(x => x.Id == id);

                // For each object, in order: register it for issues, await its load-time mutation,
                // then let it resolve its links. Objects are processed one after another, never
                // concurrently.
                foreach (var portalObject in portalObjectArray)
                {
                    if (portalObject is IHaveIssues issueProducer)
                        _issueService.Value.Register(issueProducer);

                    await _portalObjectMutatorService.MutateOnLoadAsync(portalObject);

                    portalObject.AttachToPortalObjects(ResolveAssociatedObject);
                }

                // The repository is filled only after every object has been fully prepared by the
                // loops above.
                _repositoryInitializer.Initialize(portalObjectArray);
            }
            catch (SerializationException ex)
            {
                _logger.Error(string.Format(@"Error deserializing stream with filename: {0}", FileName), ex);

                // The original exception is kept as the inner exception, and the localized message
                // is paired with the file name.
                throw new LoadException(ApplicationTexts.LoadingXmlFailed, ex)
                {
                    FileName = FileName
                };
            }

            // This loop runs outside the try block, after the repository is initialized, so a
            // failing handler is not turned into a LoadException.
            foreach (var connection in portalObjectArray
                .OfType<IConnectionObject>())
            {
                var connectionObject = connection;
                // Only the first handler that accepts the connection's runtime type is used; a
                // connection with no matching handler is skipped.
                var connectionLifecycleHandler = _connectionLifecycleHandlers.FirstOrDefault(x =>
                    x.SupportsHandlingConnectionOfType(connectionObject.GetType()));
                if (connectionLifecycleHandler == null)
                    continue;

                connectionLifecycleHandler.OnLoading(connectionObject);
            }

            // Resetting here, after mutations and connection handling, clears any dirty marks
            // raised during loading.
            _dirtyService.Reset(_repositoryInitializer);
        }

        /// <summary>
        /// Passes the running application's version and the version of the loaded project to the
        /// deserialization service, and returns its objects together with the names of the devices
        /// it could not resolve.
        /// </summary>
        private async Task<(IPortalObject[], IEnumerable<string>)> DeserializeAsync(Stream stream)
        {
            return await _deserializationService.DeserializeAsync(stream, _application.Version, _projectPropertiesService.LoadedVersion);
        }
    }
}
