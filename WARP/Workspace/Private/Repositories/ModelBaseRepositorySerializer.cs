/*
 * Saves and restores designer model objects as one serialized array, offered to composition as an
 * ISerializedFile. On save, every model from the initializer is serialized and then its dirty
 * state is cleared. On load, the array is deserialized, each model is linked to its portal objects
 * by looking up their ids in the object repository, and only then are the models handed to the
 * initializer. Any load failure is logged and rethrown as a LoadException carrying the file name.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Exceptions;
using TelriRa.AutomationPortal.IO;
using TelriRa.AutomationPortal.Repository;
using TelriRa.Brand;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.Workspace.Private.Repositories
{
    [Export(typeof(ISerializedFile))]
    internal class ModelBaseRepositorySerializer : ISerializedFile
    {
        private readonly ILoggerFacade loggerFacade;
        private readonly IExtraTypesImportingSerializationService serializationService;
        private readonly IDirtyService dirtyService;
        private readonly IModelBaseRepositoryInitializer modelBaseRepositoryInitializer;
        private readonly IRepository<IPortalObject> objectModelRepository;
        private string fileName;
        private int priority;

        [ImportingConstructor]
        public ModelBaseRepositorySerializer(ILoggerFacade loggerFacade,
                                             IExtraTypesImportingSerializationService serializationService,
                                             IDirtyService dirtyService,
                                             IModelBaseRepositoryInitializer modelBaseRepositoryInitializer,
                                             IRepository<IPortalObject> objectModelRepository)
        {
            this.loggerFacade = loggerFacade;
            this.serializationService = serializationService;
            this.dirtyService = dirtyService;
            this.modelBaseRepositoryInitializer = modelBaseRepositoryInitializer;
            this.objectModelRepository = objectModelRepository;
            FileName = ApplicationBrandTexts.DesignerObjectsFileName;
            // Both values are fixed here; the private setters keep them from changing later.
            Priority = 2;
        }

        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }

        public int Priority
        {
            get { return priority; }
            private set { priority = value; }
        }

        public async Task SaveAsync(Stream stream)
        {
            loggerFacade.Debug("Saving designer objects.", GetType().Name, nameof(SaveAsync));
            // ToArray gathers the models into an array, the same shape LoadAsync reads back as
            // ModelBase[].
            var modelBasesToSave = modelBaseRepositoryInitializer.GetAll().ToArray();
            await serializationService.SerializeAsync(stream, modelBasesToSave);
            // Reset runs only after serialization completes, so if SerializeAsync throws, the
            // models stay marked dirty.
            this.dirtyService.Reset(this.modelBaseRepositoryInitializer);
        }

        public async Task LoadAsync(Stream stream)
        {
            try
            {
                var models = await this.serializationService.DeserializeAsync<ModelBase[]>(stream);
                foreach (var model in models)
                {
                    // Linking happens before Initialize, so a model that fails to link stops the
                    // load before the initializer receives any models.
                    this.AttachToIPortalObject(model);
                }

                modelBaseRepositoryInitializer.Initialize(models);
            }
            catch (Exception ex)
            {
                this.loggerFacade.Error($"Loading of :{this.FileName} failed.", ex, category: Category.Exception, priority: Api.Logging.Priority.Medium);
                // This also catches the LoadException from AttachToIPortalObject, so the caller
                // gets an outer exception with the file name and the model-specific one as its
                // inner exception.
                throw new LoadException(ApplicationTexts.LoadingXmlFailed, ex) {FileName = this.FileName};
            }

            // Reset sits after the try block and is reached only when loading succeeded.
            this.dirtyService.Reset(this.modelBaseRepositoryInitializer);
        }

        private void AttachToIPortalObject(ModelBase model)
        {
            try
            {
                model.AttachToPortalObjects(GetObject);
            }
            catch (Exception ex)
            {
                throw new LoadException($"Attaching {model.Id} failed", ex);
            }
        }

        private IPortalObject GetObject(Guid objectId)
        {
            // First throws when no object has this id, and AttachToIPortalObject turns that into a
            // LoadException naming the model.
            return this.objectModelRepository.Get(o => o.Id == objectId).First();
        }
    }
}
