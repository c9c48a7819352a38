using System;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.IOs;

namespace TelriRa.ServoAmplifierDeviceTypePlugin
{
    [Serializable]
    public class ServoAmplifierObject : DevicePortalObject, ICoDeSysMappable
    {
        public Guid GeneratedCoDeSysGuid { get; set; }

        public override bool SupportsTarget(string targetName)
        {
            if (targetName == "CoDeSys")
            {
                return true;
            }

            return base.SupportsTarget(targetName);
        }
    }
}
