/*
 * Exposes the news articles as a sequence through a getter.
 */
using System.Collections.Generic;

namespace TelriRa.AutomationPortal.Welcome.News
{
    public interface INewsService
    {
        IEnumerable<IArticle> Articles { get; }
    }
}
