/*
 * Portal object for a servo amplifier that stores its CoDeSys mapping GUID and reports support for
 * the CoDeSys target on top of what the base allows.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;
using TelriRa.AutomationPortal.Api.Target;

namespace TelriRa.ServoAmplifierDeviceTypePlugin
{
    [Serializable]
    public class ServoAmplifierObject : DevicePortalObject, ICoDeSysMappable
    {
        public Guid GeneratedCoDeSysGuid { get; set; }

        public override bool SupportsTarget(string targetName)
        {
            if (targetName == TargetSupportId.CODESYS)
            {
                return true;
            }

            return base.SupportsTarget(targetName);
        }
    }
}
