/*
 * Exception that carries the requesting type and the busy-lock areas involved; BusyLockToken
 * throws it when its constructor arguments fail validation.
 */
using System;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.BusyLockService
{
    public class BusyLockException : Exception
    {
        public IEnumerable<string> Areas { get; }
        public Type Type { get; }

        public BusyLockException(
            Type type,
            IEnumerable<string> areas,
            string message) : base(message)
        {
            Type = type;
            Areas = areas;
        }
    }
}
