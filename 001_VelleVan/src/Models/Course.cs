/*
 * Course name paired with its teacher's name, both as text.
 */
namespace VelleVan.Models
{
    public class Course
    {
        public string name { get; set; }
        public string teacher { get; set; }
    }
}
