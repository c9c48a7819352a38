using System;
using Portal.Api.Contract;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    /// <summary>
    /// Base class that include common information for XGA Objects
    /// </summary>
    public class IxObjectInfo : ObjectInfo
    {
        /// <inheritdoc/>
        public override string ImageSource
        {
            // This fixed pack URI points into this assembly's resources. Every derived info,
            // ScreenObjectInfo included, shows this icon unless it overrides the property.
            get { return "/IxDeviceTypePlugin.Api;component/Resources/IconDefaultObject.svg"; }
        }
    }

    /// <summary>
    /// Contain information about screen XGA Object
    /// </summary>
    public class ScreenObjectInfo : IxObjectInfo
    {
    }
}
