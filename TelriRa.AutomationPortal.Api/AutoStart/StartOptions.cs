/*
 * Options for starting an external program; each has its own bit, so they combine.
 */
using System;

namespace TelriRa.AutomationPortal.Api.AutoStart
{
    [Flags]
    public enum StartOptions
    {
        None = 0,
        ShowWindow = 1,
        SeparateInstance = 2,
        DoNotRestartIfAlreadyRunning = 4,
        AutoMinimize = 8
    }
}
