/*
 * Carries copied model objects and their portal objects through the system clipboard as serialized
 * bytes. SetDataAsync builds a wrapper, serializes it with the injected service and stores the
 * bytes under a custom format. GetDataAsync reads that format back with the same service.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Serialization;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelriRa.AutomationPortal.CopyPaste.Private
{
    [Export(typeof(IClipboardService))]
    internal class ClipboardService : IClipboardService
    {
        /// <summary>
        /// Reads and writes must share this format name; other clipboard content is ignored on
        /// paste.
        /// </summary>
        private const string ClipboardDataFormat = "WARPitemsformat";

        private readonly IExtraTypesImportingSerializationService m_serializationService;

        [ImportingConstructor]
        public ClipboardService(IExtraTypesImportingSerializationService serializationService)
        {
            m_serializationService = serializationService;
        }

        public async Task SetDataAsync(ModelBase[] data, IPortalObject[] additionalPortalObjects)
        {
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                var wrapper = new SerializableClipboardItemsData
                {
                    ModelObjects = data,
                    PortalObjects = new SerializablePortalObjectArray(data
                    .Select(x => x.PortalObject)
                    .Concat(additionalPortalObjects)
                    .ToArray())
                };
                await m_serializationService.SerializeAsync(ms, wrapper);
                // The bytes are copied out before the stream is disposed, and the clipboard keeps
                // that array.
                bytes = ms.ToArray();
            }
            Clipboard.SetData(ClipboardDataFormat, bytes);
        }

        public async Task<ClipboardItemsData> GetDataAsync()
        {
            if (!Clipboard.ContainsData(ClipboardDataFormat))
                return new ClipboardItemsData(new ModelBase[0], new PortalObject[0]);

            object clipboardData = Clipboard.GetData(ClipboardDataFormat);
            // The cast relies on the entry being the byte array written by SetDataAsync.
            using (var ms = new MemoryStream((byte[])clipboardData))
            {
                return (await m_serializationService.DeserializeAsync<SerializableClipboardItemsData>(ms)).FromSerializable();
            }
        }
    }
}
