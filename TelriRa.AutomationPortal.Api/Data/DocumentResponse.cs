/*
 * Carries one page of document search results: the hit list, its start and end values, the total
 * hit count, a flag for further pages and a message for when nothing was found. Each property only
 * reads and writes its backing field, with no checks between them.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Api.Data
{
    public class DocumentResponse
    {
        private string _noDocumentsMessage;
        private int _hitsStart;
        private int _hitsEnd;
        private bool _hasDocPages;
        private List<Document> _hits;
        private int _totalHits;

        public string NoDocumentsMessage
        {
            get => _noDocumentsMessage;
            set => _noDocumentsMessage = value;
        }

        public int HitsStart
        {
            get => _hitsStart;
            set => _hitsStart = value;
        }

        public int HitsEnd
        {
            get => _hitsEnd;
            set => _hitsEnd = value;
        }

        public bool HasDocPages
        {
            get => _hasDocPages;
            set => _hasDocPages = value;
        }

        /// <summary>
        /// Hits starts as null until assigned, so readers must handle null before iterating.
        /// </summary>
        public List<Document> Hits
        {
            get => _hits;
            set => _hits = value;
        }

        public int TotalHits
        {
            get => _totalHits;
            set => _totalHits = value;
        }
    }
}
