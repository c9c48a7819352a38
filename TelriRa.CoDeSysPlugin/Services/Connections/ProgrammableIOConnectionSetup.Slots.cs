using System;

namespace TelriRa.CoDeSysPlugin.Services.Connections
{
    internal partial class ProgrammableIOConnectionSetup
    {
        /// <summary>
        /// Removes the device plugged in a slot: CODESYS leaves the slot, empty.
        /// </summary>
        private void RemoveNode(Guid guid)
        {
            // Deletes by object GUID through the project service.
            CodesysProjectService.DeleteNode(guid);
        }
    }
}
