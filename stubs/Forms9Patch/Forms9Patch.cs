// Stand-in for Forms9Patch: a Forms label with its line and fit settings kept as values, and
// embedded images through Xamarin.Forms.
using System.Reflection;

namespace Forms9Patch
{
    public enum AutoFit { None, Width, Lines }

    public class Label : Xamarin.Forms.Label
    {
        public int Lines { get; set; }
        public AutoFit AutoFit { get; set; }
    }

    public static class ImageSource
    {
        public static Xamarin.Forms.ImageSource FromResource(string resource, Assembly assembly)
        {
            return Xamarin.Forms.ImageSource.FromResource(resource, assembly);
        }
    }
}
