/*
 * Plain record of four string fields; numeric-looking values stay as text.
 */
namespace VelleVan.Models
{
    public class AchivementSubstand
    {
        public string level { get; set; }
        public string involvement { get; set; }
        public string value { get; set; }
        public string total { get; set; }

    }
}
