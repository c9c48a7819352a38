/*
 * Declares a cache of document lists keyed by search query, with a hit test, a read and a store.
 */
using TelriRa.AutomationPortal.Api.Data;
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.DocumentExplorer
{
    public interface IDocumentCache
    {
        bool HasCachedDocuments(string searchQuery);

        List<Document> GetDocuments(string searchQuery);

        void AddDocuments(string searchQuery, List<Document> documents);
    }

}
