using System;

namespace TelriRa.AutomationPortal.Welcome.News
{
    /// <summary>
    /// Article model implementation.
    /// </summary>
    public class Article : IArticle
    {
        /// <summary>
        /// Plain mutable storage with no validation. Title, Text and Link may be null, and Date may
        /// stay DateTime.MinValue, which ArticleViewModel shows as no date.
        /// </summary>
        private int id;
        private DateTime date;
        private string title;
        private string text;
        private string link;

        /// <summary>
        /// Gets the <seealso cref="IArticle.Id"/>.
        /// </summary>
        public int Id
        {
            get => this.id;
            set => this.id = value;
        }

        /// <summary>
        /// Gets the <seealso cref="IArticle.Date"/>.
        /// </summary>
        public DateTime Date
        {
            get => this.date;
            set => this.date = value;
        }

        /// <summary>
        /// Gets the <seealso cref="IArticle.Title"/>.
        /// </summary>
        public string Title
        {
            get => this.title;
            set => this.title = value;
        }

        /// <summary>
        /// Gets the <seealso cref="IArticle.Text"/>.
        /// </summary>
        public string Text
        {
            get => this.text;
            set => this.text = value;
        }

        /// <summary>
        /// Gets the <seealso cref="IArticle.Link"/>.
        /// </summary>
        public string Link
        {
            get => this.link;
            set => this.link = value;
        }
    }
}
