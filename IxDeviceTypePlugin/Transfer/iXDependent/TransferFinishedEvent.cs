/*
 * Event arguments carrying one read-only flag: whether a transfer succeeded.
 */
using System;

namespace TelriRa.IxDeviceTypePlugin.Transfer.iXDependent
{
    public class TransferFinishedEvent : EventArgs
    {
        #region class TransferFinishedEvent


        public TransferFinishedEvent(bool transferSuccessful)
        {
            TransferSuccessful = transferSuccessful;
        }

        /// <summary>
        /// Set only by the constructor, so handlers cannot alter it.
        /// </summary>
        public bool TransferSuccessful { get; private set; }

        #endregion class TransferFinishedEvent
    }
}
