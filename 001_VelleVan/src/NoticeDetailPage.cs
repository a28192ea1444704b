/*
 * Shows a notice fetched by href as bindable HTML Content. The constructor first sets Content to
 * GetOvverideRes of an empty string as a placeholder, then starts Initialize without awaiting it;
 * non-null HTML from CMS is passed through GetOvverideRes, replaces Content, and title becomes
 * "Notice".
 */
using System;
using Xamarin.Forms;

namespace VelleVan
{
    public class NoticeDetailPage : HTMLContentViewModel
    {
        private string href;
        private WebView webview;
        public NoticeDetailPage(string _href, WebView _webview)
        {
            Content = GetOvverideRes("");
            href = _href;
            webview = _webview;
            Initialize();
            
        }
        public async void Initialize()
        {
            string html = await CMS.GetNoticeContent(href, 3); 
            // A null result keeps the placeholder Content and the empty title.
            if (html == null) return;
            html = GetOvverideRes(html);

            Content = html;
            this.title = "Notice";
        }

        private string _title = "";
        public string title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        private string _content = "";
        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }
    }
}
