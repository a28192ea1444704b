/*
 * Holds a student's profile details as plain strings: name, number, house, class, contact details,
 * addresses, birthday, ID and health information.
 */
namespace VelleVan.Models
{
    public class ProfileInfo
    {
        public string Name { get; set; }
        public string Number { get; set; }
        public string House { get; set; }
        public string Class { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string PlaceOfIssues { get; set; }
        public string HomeAddress { get; set; }
        public string Birthday { get; set; }
        public string ID { get; set; }
        public string HealthInfo { get; set; }
    }
}
