/*
 * Adds contextual information to devices of one supported type.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Devices
{
    public interface IDeviceInformationContextProvider
    {
        Type SupportedType { get; }

        void AddContextualInformation(IDevice device);
    }
}
