/*
 * Reports SerializableClipboardItemsData as an extra type for serialization; each read of the
 * property returns a new one-element array.
 */
using System;
using System.ComponentModel.Composition;

using TelriRa.AutomationPortal.Api.Serialization;

namespace TelriRa.AutomationPortal.CopyPaste.Private
{
    [Export(typeof(IExtraTypesProvider))]
    class ExtraTypesProvider : IExtraTypesProvider
    {
        public Type[] ExtraTypes
        {
            get
            {
                return new Type[] { typeof(SerializableClipboardItemsData) };
            }
        }
    }
}
