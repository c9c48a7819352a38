using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.ProjectArchive;

namespace TelriRa.CoDeSysPlugin
{
    internal static class CoDeSysServiceHelper
    {
        /// <summary>
        /// Gets the service of type <typeparamref name="T"/> that a CODESYS plug-in provides.
        /// </summary>
        public static T GetPlugin<T>() where T : class
        {
            // A null from the instance factory becomes an exception naming the type, so callers
            // never receive null.
            return ComponentManager.Singleton.InstanceFactory.GetSystemInstance<T>()
                   ?? throw new InvalidOperationException($"CODESYS provides no {typeof(T).Name}.");
        }
    }

    /// <summary>Progress of a native XML export.</summary>
    internal class ArchiveReporter : IArchiveReporter
    {
    }

    /// <summary>Progress of a native XML import.</summary>
    internal class NativeImportProgressReporter : INativeImportProgressReporter
    {
    }

    /// <summary>Notifications of a project archive extraction.</summary>
    internal class ExtractionNotificationListener : IExtractionNotificationListener
    {
    }
}
