/*
 * Exports through MEF an IExtraTypesProvider whose extra types are the line portal object and the
 * line device.
 */
namespace TelriRa.AutomationPortal.Devices.Lines
{
    using System;
    using System.ComponentModel.Composition;
    using TelriRa.AutomationPortal.Api.Serialization;

    [Export(typeof(IExtraTypesProvider))]
    internal class ExtraTypesProvider : IExtraTypesProvider
    {
        /// <inheritdoc />
        public Type[] ExtraTypes => new[] { typeof(LinePortalObject), typeof(LineDevice) };
    }
}
