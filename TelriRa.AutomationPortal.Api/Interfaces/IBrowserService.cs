/*
 * Opens a URI, with separate calls for opening it internally or externally.
 */
using System;

namespace TelriRa.AutomationPortal.Api.Interfaces
{
    public interface IBrowserService
    {
        void Open(Uri uri);

        void OpenInternal(Uri uri);

        void OpenExternal(Uri uri);
    }
}
