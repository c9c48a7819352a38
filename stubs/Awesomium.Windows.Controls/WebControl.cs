// Stand-in for Awesomium 1.7 (Awesomium.Windows.Controls): the WPF web view; plain, it keeps what it is given and shows nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using Awesomium.Core;

namespace Awesomium.Windows.Controls
{
    public class WebControl : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(Uri), typeof(WebControl), new FrameworkPropertyMetadata(null));

        public event EventHandler<LoadingFrameFailedEventArgs> LoadingFrameFailed;

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public WebSession WebSession { get; set; }

        public bool AdjustToDpi { get; set; }

        public WebViewType ViewType { get; set; }

        public void Reload(bool ignoreCache)
        {
        }
    }
}
