/*
 * Notice record with text fields that derives a code from its Ref path and a parsed creation time.
 */
using Newtonsoft.Json;
using System;

namespace VelleVan.Models
{
    public class Bulletin
    {
        public string Applicant { get; set; }
        public string Subject { get; set; }
        public string Category { get; set; }
        public string InformTime { get; set; }
        public string CreateTime { get; set; }
        public string Ref { get; set; }

        public string GetRefCode()
        {
            // Takes the second-to-last '/' segment, so "x/y/z/" yields "z"; Ref needs at least one
            // '/'.
            var piece = Ref.Split('/');
            return piece[piece.Length - 2];
        }

        [JsonIgnore]
        public DateTime parsedCreateTime
        {
            set { }
            get
            {
                var piece = CreateTime;
                // Text under two characters or that fails to parse gives ten years before today.
                if (piece.Length >= 2 && DateTime.TryParse(piece, out DateTime result))
                    return result;
                else
                    return DateTime.Today.AddYears(-10);
            }
        }
    }
}
