/*
 * Describes a project entry by name, last change time, file path and thumbnail image.
 */
using System;
using System.Windows.Media;

namespace TelriRa.AutomationPortal.Workspace
{
    public interface IProjectMetadata
    {
        string Name { get; }

        DateTime LastChange { get; }

        string FilePath { get; }

        ImageSource ThumbnailSource { get; }
    }
}
