/*
 * Adapts one news article for the welcome page. It exposes the article's title, text and link, and
 * splits its date into a short month name and a day number. It also offers a command that opens
 * the link, which starts a process only for an absolute http or https address and ignores anything
 * else.
 */
using TelriRa.AutomationPortal.Welcome.News;
using TelriRa.CommonSystemServices.IO;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace TelriRa.AutomationPortal.Welcome.ViewModels
{
    /// <summary>
    /// Welcome page article view model.
    /// </summary>
    internal class ArticleViewModel
    {
        private readonly IProcessService processService;
        private readonly ICommand openHyperlinkCommand;
        private readonly IArticle article;

        // For designer.
        public ArticleViewModel() { }

        /// <summary>
        /// Intialization.
        /// </summary>
        public ArticleViewModel(IArticle article, IProcessService processService)
        {
            this.article = article;
            this.processService = processService;
            this.openHyperlinkCommand = new DelegateCommand<string>(this.openHyperlink_CommandExecute);
        }

        public string Title => this.article.Title;

        public string Text => this.article.Text;

        /// <summary>
        /// DateTime.MinValue counts as no date and shows as an empty string here and in Day.
        /// Otherwise "MMM" gives the current culture's abbreviated month, so 3 March shows Month
        /// "Mar" and Day "3".
        /// </summary>
        public string Month => this.article.Date == DateTime.MinValue ? string.Empty : this.article.Date.ToString("MMM");

        public string Day => this.article.Date == DateTime.MinValue ? string.Empty : this.article.Date.Day.ToString();

        public string Link => this.article.Link;

        public bool HasLink => !string.IsNullOrEmpty(this.article.Link);

        public ICommand OpenHyperlinkCommand => this.openHyperlinkCommand;

        private void openHyperlink_CommandExecute(string link)
        {
            if (Uri.TryCreate(link, UriKind.Absolute, out Uri uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                this.processService.Start(new ProcessStartInfo(uri.AbsoluteUri));
            }
        }
    }
}
