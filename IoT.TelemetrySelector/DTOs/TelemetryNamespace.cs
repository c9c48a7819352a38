/*
 * Plain data holder pairing a namespace's identifier with its display name.
 */
using System;

namespace IoT.TelemetrySelector.DTOs
{
    public sealed class TelemetryNamespace
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
