using System;

using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.AutomationPortal.CopyPaste.Private
{
    class ExtraTypesProvider : IExtraTypesProvider
    {
        public Type[] ExtraTypes
        {
            get
            {
                return new Type[] { typeof(ClipboardItemsData) };
            }
        }
    }
}
