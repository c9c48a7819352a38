/*
 * Servo amplifier device as a CoDeSys slave whose Capacity is held in the base class's named value
 * store under the key "Capacity", not in a field.
 */
#region Using Directives

using System;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CoDeSysDeviceTypePlugin.Api;

#endregion

namespace TelriRa.ServoAmplifierDeviceTypePlugin
{
    [Serializable]
    public class ServoAmplifierDevice : CodeSysSlaveDevice, IServoAmplifierDevice
    {
        public int Capacity
        {
            get { return base.GetValue<int>(nameof(Capacity)); }
            set { base.SetValue<int>(value, nameof(Capacity)); }
        }
    }
}
