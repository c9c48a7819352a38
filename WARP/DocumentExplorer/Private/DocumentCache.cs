/*
 * Keeps the documents already fetched for each search query, so a repeated query needs no new
 * request; keys match exactly and case-sensitively, and nothing here removes them.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Repository;

namespace TelriRa.AutomationPortal.DocumentExplorer.Private
{
    [Export(typeof(IDocumentCache))]
    internal class DocumentCache : IDocumentCache
    {
        private readonly Dictionary<string, List<Document>> _foundDocuments;
        
        [ImportingConstructor]
        public DocumentCache(IRepository<IPortalObject> repository)
        {
            _foundDocuments = new Dictionary<string, List<Document>>();
        }

        public bool HasCachedDocuments(string searchQuery)
        {
            return _foundDocuments.ContainsKey(searchQuery);
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for an unknown query, so call HasCachedDocuments first; the
        /// stored list itself is returned.
        /// </summary>
        public List<Document> GetDocuments(string searchQuery)
        {
            return _foundDocuments[searchQuery];
        }

        /// <summary>
        /// A new query stores the given list itself; a repeated query appends to that stored list.
        /// </summary>
        public void AddDocuments(string searchQuery, List<Document> documents)
        {
            if (!_foundDocuments.ContainsKey(searchQuery))
            {
                _foundDocuments.Add(searchQuery, documents);
            }
            else
            {
                _foundDocuments[searchQuery].AddRange(documents);
            }
        }
    }
}
