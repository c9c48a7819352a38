namespace TelriRa.ValriTec.WarpPlugin
{
    using System;

    using AutomationPortal.Api.Serialization;

    using Device;

    using Dtos;

    using Workspace;

    using Connection;

    using System.ComponentModel.Composition;

    /// <summary>
    /// Implementation of <see cref="IExtraTypesProvider"/> that supplies the types that should be added to the serializer.
    /// </summary>
    [Export(typeof(IExtraTypesProvider))]
    internal sealed class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <summary>
        /// A new array is built on every read, so no caller can change the list another caller
        /// sees. Any plugin type the serializer must handle has to be listed here.
        /// </summary>
        public Type[] ExtraTypes =>
            new[]
                {
                    typeof(CloudDevice), 
                    typeof(CloudDeviceDto), 
                    typeof(CloudTagDto), 
                    typeof(CloudPortalObject), 
                    typeof(CloudConnectionObject), 
                    typeof(OrganizationDto)
                };
    }
}
