/*
 * A disposable busy lock held by one type over named areas; Dispose hands that same type and those
 * areas to the service's Release, so a using block bounds the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriRa.AutomationPortal.Api.BusyLockService
{
    public class BusyLockToken : IDisposable
    {
        private readonly IBusyLockService m_BusyService;
        public Type Type { get; }
        public IEnumerable<string> Areas { get; }

        private BusyLockToken()
        {
        }

        public BusyLockToken(IBusyLockService busyService, Type type, IEnumerable<string> areas)
        {
            // Enumerates the areas only once, so the check, the message and the stored Areas all
            // use the same array.
            var enumeratedAreas = areas as string[] ?? areas.ToArray();
            // A null or blank area, a null service or a null type is rejected, and the message
            // lists the type's full name, the areas and whether the service was null.
            if (enumeratedAreas.Any(string.IsNullOrWhiteSpace) || busyService == null || type == null)
            {
                throw new BusyLockException(type, enumeratedAreas, "Error creating BusyToken - Type: " + type?.FullName +
                                                                " Areas: [" + string.Join(", ", enumeratedAreas) + "], BusyService: " + (busyService == null ? "null" : "valid"));
            }

            m_BusyService = busyService;
            Type = type;
            Areas = enumeratedAreas;
        }

        public void Dispose()
        {
            m_BusyService.Release(Type, Areas);
        }
    }
}
