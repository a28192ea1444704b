/*
 * Numbered entry holding a year and a description, both as text.
 */
namespace VelleVan.Models
{
    public class Birthday
    {
        public int Id { get; set; }
        public string year { get; set; }
        public string description { get; set; }
    }
}
