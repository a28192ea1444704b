/*
 * A WebView subclass whose constructor only calls the base constructor.
 */
using Xamarin.Forms;

namespace VelleVan
{
    public class CustomHeaderWebView : WebView
    {
        public CustomHeaderWebView() : base()
        {
        }
    }
}
