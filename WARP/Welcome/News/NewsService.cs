/*
 * Loads news articles over HTTP as JSON and exposes them through an observable collection. The
 * first read of Articles starts a single fetch and returns the collection at once, before it is
 * filled; items are added when the fetch completes. A failed request yields one placeholder
 * article from resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Welcome.News
{
	[Export(typeof (INewsService))]
	public class NewsService : INewsService
	{
		#region member feilds

		private const string BaseUrl = "http://news.example/";
		private const string ArticlesUrl = "api/Articles/";

		private readonly System.Collections.ObjectModel.ObservableCollection<Article> _articles;

		/// <summary>
		/// Set before the fetch starts, so later reads never start a second fetch, and a failed
		/// fetch is not retried.
		/// </summary>
		private bool _isInitialized;

		#endregion

		#region constructor

		public NewsService()
		{
			_articles = new System.Collections.ObjectModel.ObservableCollection<Article>();
		}

		#endregion

		#region public properties

		public IEnumerable<IArticle> Articles
		{
			get
			{
				// The returned task is not awaited, so callers get the collection immediately,
				// possibly still empty.
				Initialize();
				return _articles;
			}
		}

		#endregion

		#region private methods

		private async Task Initialize()
		{
			if (_isInitialized)
				return;
			_isInitialized = true;

			foreach (var item in await GetArticles())
				_articles.Add(item);
		}

		private static async Task<IEnumerable<Article>> GetArticles()
		{
			using (var client = new HttpClient())
			{
				client.BaseAddress = new Uri(BaseUrl);
				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

				try
				{
					var response = await client.GetAsync(ArticlesUrl).ConfigureAwait(false);
					if (response.IsSuccessStatusCode)
					{
						var articles = await response.Content.ReadAsAsync<Article[]>();
						// Newest first, ordered by Date.
						return articles.OrderByDescending(m => m.Date);
					}
				}
				catch (Exception)
				{
					// use mock data
				}

				// Reached on a non-success status or any exception.
				return new[] { new Article { Title = Resources.NewsService_NULL_Article_Title_Text, Text = Resources.NewsService_NULL_Article_Body_Text } };
			}
		}

		#endregion
	}
}
