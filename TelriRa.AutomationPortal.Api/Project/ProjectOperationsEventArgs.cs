/*
 * Event data carrying the file path of a project operation, fixed at construction.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Project
{
    public class ProjectOperationsEventArgs : EventArgs
    {
        public ProjectOperationsEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

    }   
}
