/*
 * Describes one news article with a date, title, text and link, all settable.
 */
using System;

namespace TelriRa.AutomationPortal.Welcome.News
{
    public interface IArticle
    {
        DateTime Date { get; set; }
        string Title { get; set; }
        string Text { get; set; }
        string Link { get; set; }
    }
}
