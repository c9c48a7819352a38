/*
 * Exported through MEF to create line portal objects for line devices. Create only wraps the given
 * device, CreateFromImport always throws, and OnCopied does nothing.
 */
namespace TelriRa.AutomationPortal.Devices.Lines
{
    using System;
    using System.ComponentModel.Composition;

    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;

    /// <inheritdoc />
    [Export(typeof(IPortalObjectCreatorProvider))]
    internal class LinePortalObjectCreatorProvider : IPortalObjectCreatorProvider
    {
        /// <inheritdoc />
        public Type SupportedType => typeof(LineDevice);

        /// <inheritdoc />
        public IPortalObject Create(IDevice device)
        {
            // The cast throws InvalidCastException if the IDevice passed in is not a Device.
            return new LinePortalObject
                       {
                           Device = (Device)device,
                       };
        }

        /// <inheritdoc />
        public IPortalObject CreateFromImport(IDevice device, string[] projectPaths, bool absolutePath)
        {
            // Every call throws, so importing a line object from project paths always fails.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void OnCopied(IPortalObject portalObject)
        {
        }
    }
}
