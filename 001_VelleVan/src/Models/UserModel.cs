/*
 * Holds user data: Profile, whose properties start at 0 or an empty string so a new one has no
 * null fields, and UserProfile, with a rank and two strings. WidgetInfo carries two colour
 * strings, and WidgetSession carries a day index, period, name and tl as plain values.
 */
using System;

namespace VelleVan.Models
{
    [Serializable]
    public class Profile
    {
        public int Rank { get; set; } = 0;
        public string Name { get; set; } = "";
        public string Number { get; set; } = "";
        public string House { get; set; } = "";
        public string Class { get; set; } = "";
        public string FullName { get; set; } = "";
        public string Graduation { get; set; } = "";
    }

    [Serializable]
    public class UserProfile
    {
        public int userRank { get; set; }
        public string userString { get; set; }
        public string userName { get; set; }
    }

    public class WidgetInfo
    {
        public string primaryColor { get; set; }
        public string secondaryColor { get; set; }
    }

    public class WidgetSession
    {
        public int day { get; set; }
        public string period { get; set; }
        public string name { get; set; }
        public string tl { get; set; }
    }
}
