/*
 * Builds the full HTML page a web view shows for a fragment of server HTML. It wraps the fragment
 * in a fixed head and style block, then rewrites the fragment's pixel sizes. Every size comes from
 * DPI times dpiMultiplier, which is 8 with the values set here.
 */
using System;

namespace VelleVan
{
    public class HTMLContentViewModel : BasePageViewModel
    {
        /// <summary>
        /// Scale applied to DPI. With DPI 50 the base unit is 8, so paragraph text gets 16 and link
        /// text gets 8.
        /// </summary>
        const double dpiMultiplier = 0.16;
        double DPI = 50f;

        public HTMLContentViewModel()
        {
        }

        /// <summary>
        /// Applies webview common overvide results.
        /// </summary>
        /// <returns>The ovveride res.</returns>
        /// <param name="res">Res.</param>
        public string GetOvverideRes(string res)
        {
            // Inline fragment sizes are swapped by plain substring replacement: "18px" becomes
            // "24px" and "12px" becomes "16px". Any text that contains those substrings changes
            // too, not only whole CSS values. The "18px" replacement runs first, and its "24px"
            // output has no "12px" for the second replacement to touch.
            return "<html>" +
            "<head><meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'></head>" +
            "<body>" +
            "<style>" +
            "p {" +
            $"font-size:{(DPI * dpiMultiplier) * 2}; " +
            "font-family:arial;" +
            "} " +
            "a {" +
            $"font-size:{(DPI * dpiMultiplier) * 1}; " +
            "font-family:arial;" +
            "} " +
            "div { " +
            "font-family:arial; " +
            "} " +
            "strong { " +
            "font-family:arial; " +
            "} " +
            "body { " +
            "background-color: #f2f2f7;" +
            "}" +
            "img { width: 100%; }" +
            "@media (prefers-color-scheme: dark) { " +
            "body { background-color: #1C1C1E;} " +
            "p { color: white;} " +
            "div { color: white;} " +
            "strong { color: white;} " +
            "}" +
            "</style>" +
            res.Replace("18px", $"{DPI * dpiMultiplier * 3}px")
               .Replace("12px", $"{DPI * dpiMultiplier * 2}px")
               .Replace("color:#555;", "") +
               "</body></html>";
        }
    }
}
