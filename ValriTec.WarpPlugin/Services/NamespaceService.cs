/*
 * Keeps a portal object's cloud namespace as two read-only external properties in the "Cloud"
 * category, one for the name and one for the id, and talks to the admin center namespaces API.
 * AddDefaultProperties puts blank versions of both properties in place. SetNamespace and
 * ClearNamespace then write them through SetProperty, which only changes properties that already
 * exist, and pass the id on to the cloud service. GetNamespace and ValidateNamespace read the
 * stored values back. ValidateNamespace checks the stored id against the ids fetched for the
 * organization. Every remote call turns the first warning it returns into a ValriTecException.
 */
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.Exceptions;
using TelriRa.ValriTec.WarpPlugin.Texts;
using TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Extensions;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    [Export(typeof(INamespaceService))]
    public sealed class NamespaceService : INamespaceService
    {
        private const string CloudCategory = "Cloud";
        private const string NamespaceName = "NamespaceName";
        private const string NamespaceId = "NamespaceId";
        private readonly IAdminCenterClientApiProvider<IAdminCenterClientNamespacesWrapper> _namespacesWrapperProvider;
        /// <summary>
        /// Both lazy services are resolved on their first Value access: the cloud service in
        /// SetNamespace and ClearNamespace, the parameters service in
        /// ValidateNamespaceExistsInValriTecAsync.
        /// </summary>
        private readonly Lazy<IValriTecParametersService> _valriTecParametersService;
        private readonly Lazy<IIxCloudService> _ixCloudService;

        [ImportingConstructor]
        public NamespaceService(IAdminCenterClientApiProvider<IAdminCenterClientNamespacesWrapper> namespacesWrapperProvider,
            Lazy<IValriTecParametersService> valriTecParametersService,
            Lazy<IIxCloudService> ixCloudService)
        {
            _namespacesWrapperProvider = namespacesWrapperProvider;
            _ixCloudService = ixCloudService;
            _valriTecParametersService = valriTecParametersService;
        }

        /// <summary>
        /// If the id property is missing, Id is Guid.Empty, and if the name property is missing,
        /// Name is null; an id property whose value is not a GUID string makes the Guid constructor
        /// throw FormatException.
        /// </summary>
        CloudNamespaceDto INamespaceService.GetNamespace(IPortalObject portalObject)
        {
            var namespaceDto = new CloudNamespaceDto
            {
                Id = GetNamespaceId(portalObject),
                Name = GetNamespaceName(portalObject)
            };
            return namespaceDto;
        }

        private static void AddNamespaceNameProperty(IPortalObject portalObject)
        {
            // Removing first means repeated calls never leave two properties with the same name;
            // if one existed, the removal also flags the object as needing a build.
            RemoveProperty(portalObject, NamespaceName);
            var namespaceNameProperty = new Property
            {
                Category = CloudCategory,
                DisplayName = PluginTexts.NamespaceName,
                Name = NamespaceName,
                Value = string.Empty,
                IsReadOnly = true,
                Description = PluginTexts.PropertyGrid_Description_NamespaceName,
                IsExternalProperty = true
            };
            AddProperty(portalObject, namespaceNameProperty);
        }

        private static void AddNamespaceIdProperty(IPortalObject portalObject)
        {
            RemoveProperty(portalObject, NamespaceId);
            var namespaceIdProperty = new Property
            {
                Category = CloudCategory,
                DisplayName = PluginTexts.NamespaceId,
                Name = NamespaceId,
                Value = Guid.Empty.ToString(),
                IsReadOnly = true,
                Description = PluginTexts.PropertyGrid_Description_NamespaceId,
                IsExternalProperty = true
            };
            AddProperty(portalObject, namespaceIdProperty);
        }

        private static void AddProperty(IPortalObject portalObject, Property property)
        {
            // Objects that are not property owners are skipped silently, so properties are never
            // added to them and FindProperty later returns null.
            var propertyOwner = portalObject as IPropertyOwner;
            if (propertyOwner is null)
                return;

            propertyOwner.Properties.Add(property);
            // Unlike RemoveProperty, adding does not set IsBuildRequired; it only raises the
            // change notification.
            propertyOwner.PropertyValueChanged(property);
        }

        /// <summary>
        /// Does nothing when the property is absent or already holds the value, so writing the same
        /// name twice flags a build and notifies only once.
        /// </summary>
        private static void SetProperty(IPortalObject portalObject, string name, string value)
        {
            var property = FindProperty(portalObject, name);
            if (property is null)
                return;

            if (property.Value == value)
                return;

            property.Value = value;
            portalObject.ToIBuildable().IsBuildRequired = true;

            // The build flag is set even on objects that are not property owners, but only owners
            // receive the change notification.
            if (portalObject is IPropertyOwner propertyOwner)
                propertyOwner.PropertyValueChanged(property);
        }

        private static void RemoveProperty(IPortalObject portalObject, string name)
        {
            var propertyOwner = portalObject as IPropertyOwner;
            if (propertyOwner is null)
                return;

            // Only the first property with a matching name is removed.
            var property = propertyOwner.Properties.FirstOrDefault(item => item.Name == name);
            if (property is null)
                return;

            propertyOwner.Properties.Remove(property);
            propertyOwner.PropertyValueChanged(property);
            portalObject.ToIBuildable().IsBuildRequired = true;
        }

        private static Property FindProperty(IPortalObject portalObject, string name)
        {
            var propertyOwner = portalObject as IPropertyOwner;
            if (propertyOwner is null)
                return null;

            var property = propertyOwner.Properties.FirstOrDefault(item => item.Name == name);
            return property;
        }

        private static Guid GetNamespaceId(IPortalObject portalObject)
        {
            const string propertyName = NamespaceId;
            var property = FindProperty(portalObject, propertyName);
            // Works in pair with AddNamespaceIdProperty and SetNamespace, which store the id as
            // Guid.ToString text so it can be parsed here.
            return property is null ? Guid.Empty : new Guid(property.Value);
        }

        private static string GetNamespaceName(IPortalObject portalObject)
        {
            const string propertyName = NamespaceName;
            var property = FindProperty(portalObject, propertyName);
            return property?.Value;
        }

        async Task INamespaceService.SetNamespace(IPortalObject portalObject, CloudNamespaceDto namespaceDto)
        {
            // The null check runs before any property changes, so a null argument leaves the
            // object untouched.
            if (namespaceDto is null)
                throw new ArgumentNullException(nameof(namespaceDto));

            SetProperty(portalObject, NamespaceId, namespaceDto.Id.ToString());
            SetProperty(portalObject, NamespaceName, namespaceDto.Name);
            // The cloud configuration is updated with the id even when the properties were missing
            // and SetProperty changed nothing.
            await _ixCloudService.Value.SetCloudConfiguration(portalObject, namespaceDto.Id);
        }

        async Task INamespaceService.ClearNamespace(IPortalObject portalObject)
        {
            // Writes whatever CreateEmpty supplies through the same steps as SetNamespace, so any
            // changed value flags a build and the cloud service is called again.
            var defaultNamespaceName = CloudNamespaceDto.CreateEmpty();
            SetProperty(portalObject, NamespaceId, defaultNamespaceName.Id.ToString());
            SetProperty(portalObject, NamespaceName, defaultNamespaceName.Name);
            await _ixCloudService.Value.SetCloudConfiguration(portalObject, defaultNamespaceName.Id);
        }

        void INamespaceService.AddDefaultProperties(IPortalObject portalObject)
        {
            AddNamespaceNameProperty(portalObject);
            AddNamespaceIdProperty(portalObject);
        }

        void INamespaceService.RemoveDefaultProperties(IPortalObject portalObject)
        {
            // Each removal that finds a property flags a build, so removing absent properties
            // leaves the build flag alone.
            RemoveProperty(portalObject, NamespaceName);
            RemoveProperty(portalObject, NamespaceId);
        }

        (bool IsNamespaceValid, string Reason) INamespaceService.ValidateNamespace(IPortalObject ixPortalObject,
            System.Collections.Generic.IEnumerable<Guid> existingNamespaceIds)
        {
            // Example: a stored blank id gives (false, no-namespace text); a stored id that is not
            // in existingNamespaceIds gives false with the stored name formatted into the reason;
            // otherwise the result is (true, empty string).
            var ixPortalNamespaceId = GetNamespaceId(ixPortalObject);
            if (ixPortalNamespaceId == Guid.Empty)
                return (false, PluginTexts.NoNamespaceInCloudEnabledDevice);

            if (!existingNamespaceIds.Contains(ixPortalNamespaceId))
                return (false, string.Format(CultureInfo.CurrentCulture, PluginTexts.NamespaceDoesNotExistInOrganization, GetNamespaceName(ixPortalObject)));

            return (true, string.Empty);
        }

        async Task<(bool, string)> INamespaceService.ValidateNamespaceExistsInValriTecAsync(ICloudPortalObject cloudPortalObject, IPortalObject portalObject, string accessToken)
        {
            // Chains the interface's own methods: it gets the API address for the cloud object,
            // fetches that organization's namespaces and validates the portal object against their
            // ids.
            var apiUri = _valriTecParametersService.Value.GetApiUri(cloudPortalObject);
            var namespaces = await ((INamespaceService)this).RetrieveCloudNamespacesAsync(apiUri, accessToken, cloudPortalObject.Organization.Id);
            return ((INamespaceService)this).ValidateNamespace(portalObject, namespaces.Select(cloudNamespace => cloudNamespace.Id));
        }

        async Task<System.Collections.Generic.IEnumerable<CloudNamespaceDto>> INamespaceService.RetrieveCloudNamespacesAsync(Uri apiUri,
            string accessToken, Guid organizationId)
        {
            // The second argument is passed as null; the wrapper returns the namespaces together
            // with a set of warnings.
            var (namespaceDtos, warnings) =
                await _namespacesWrapperProvider.Provide(apiUri).GetAsync(organizationId, null, accessToken);

            // Any warning fails the whole call with the first one, even if namespaces were also
            // returned, and the others are not reported.
            foreach (var warning in warnings)
                throw new ValriTecException(string.Format(PluginTexts.RetrieveCloudNamespacesFailed, warning));

            return await Task.FromResult(namespaceDtos);
        }

        async Task<Guid> INamespaceService.CreateCloudNamespaceAsync(Uri apiUri, string accessToken, Guid organizationId, string namespaceName)
        {
            var (namespaceId, warnings) =
                await _namespacesWrapperProvider.Provide(apiUri).CreateAsync(organizationId, namespaceName, accessToken);

            // As in retrieval, the first warning is thrown, so the new id is returned only when
            // the wrapper reports no warnings.
            foreach (var warning in warnings)
                throw new ValriTecException(string.Format(PluginTexts.CreateCloudNamespaceFailed, warning));

            return namespaceId;
        }
    }
}
