/*
 * Declares an exception type that only passes a message, and optionally an inner exception, on to
 * Exception, plus a serializable class whose only state is a Comment string.
 */
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using TelriRa.AutomationPortal.Api.Archive;
using System.IO.Packaging;
using System.Diagnostics.CodeAnalysis;
using Cinch;
using TelriRa.Common.Messages;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Archive.Private
{
    class RestorePointException : Exception
    {
        public RestorePointException(string message) : base(message)
        {
        }

        public RestorePointException(string message, Exception ex) : base(message, ex)
        {
        }
    }


    /// <summary>
    /// Serializable lets runtime serialization write and read this class; Comment is its only state
    /// and may be null.
    /// </summary>
    [Serializable]
    public class RestorePointInfo
    {
        public string Comment { get; set; }
    }
}
