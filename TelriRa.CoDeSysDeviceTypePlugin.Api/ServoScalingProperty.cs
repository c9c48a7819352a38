/*
 * Declares a serializable servo-scaling device property that adds no members of its own to its
 * base.
 */
using System;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    [Serializable]
    public class ServoScalingProperty : CoDeSysDeviceProperty
    {
        public ServoScalingProperty ()
        {
        }
    }
}
