/*
 * Plain data holder for a theme change: an sid, a theme name and a timestamp.
 */
namespace VelleVan
{
    public class ThemeChange
    {
        public string sid { get; set; }
        public string theme { get; set; }
        public string timestamp { get; set; }
        public ThemeChange()
        {
        }
    }
}
