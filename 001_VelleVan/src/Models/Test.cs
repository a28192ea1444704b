/*
 * Holds one test result, with score, max and average as text, plus display helpers. isValue and
 * scoreProgress both pull the leading number out of score and every digit and point out of max.
 * isValue only checks that both parse and honours the EnableScoreRing preference. scoreProgress
 * runs only after isValue passes and divides the two. subject and className are public fields
 * marked JsonIgnore, so they are not serialised.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace VelleVan.Models
{
    public class Test
    {
        public string date { get; set; }
        [JsonIgnore]
        public string subject;
        public string teacher { get; set; }
        
        [JsonIgnore]
        public string className;
        
        public string name { get; set; }
        public string type { get; set; }
        public string color { get; set; }
        public string score { get; set; }
        public string max { get; set; }
        public string avg { get; set; }

        [JsonIgnore]
        public string ScoreText {
            get
            {
                return score + " / " + max;
            }
            set { }
        }

        [JsonIgnore]
        public string AverageText
        {
            get
            {
                return "Average: " + avg;
            }
            set { }
        }

        [JsonIgnore]
        public bool isValue
        {
            get
            {
                // With the EnableScoreRing preference off (it defaults to on), no ring is shown,
                // whatever the score.
                if (!Preferences.Get("EnableScoreRing", true))
                {
                    return false;
                }

                double q;
                Regex rgx = new Regex("[^\\d.]");
                string scoreNumber = "";
                bool scoreAppend = false;

                // Copies digits and at most one point from the start of score, stopping at the
                // first other character. "18.5/20" gives "18.5", "18.5.2" also gives "18.5", and
                // "A" gives an empty string, which then fails to parse. A null score throws.
                for(int i = 0; i < score.Length; i++)
                {
                    if(('0' > score[i] || score[i] > '9') && !(score[i] == '.' && !scoreAppend))
                    {
                        break;
                    }
                    scoreNumber += score[i];

                    if (score[i] == '.')
                    {
                        scoreAppend = true;
                    }
                }

                // Strips every character of max but digits and the decimal point, so "20.5 pts"
                // becomes "20.5".
                string maxtext = rgx.Replace(max, "");

                // The ring is only shown when both numbers parse; the parsed values themselves are
                // discarded. Both are read with a decimal point whatever the device's culture.
                return Double.TryParse(scoreNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out q)
                    && Double.TryParse(maxtext, NumberStyles.Float, CultureInfo.InvariantCulture, out q);
            }
            set { }
        }

        [JsonIgnore]
        public double scoreProgress
        {
            get
            {
                if (!isValue)
                {
                    // -1 marks a test with no usable ratio.
                    return -1;
                }

                Regex rgx = new Regex("[^\\d.]");
                string scoreNumber = "";
                bool scoreAppend = false;

                for (int i = 0; i < score.Length; i++)
                {
                    if (('0' > score[i] || score[i] > '9') && !(score[i] == '.' && !scoreAppend))
                    {
                        break;
                    }
                    scoreNumber += score[i];

                    if(score[i] == '.')
                    {
                        scoreAppend = true;
                    }
                }

                string maxtext = rgx.Replace(max, "");

                // Cannot throw here: isValue has already parsed the same extracted text with the
                // same culture.
                var scorevalue = double.Parse(scoreNumber, CultureInfo.InvariantCulture);
                var maxscorevalue = double.Parse(maxtext, CultureInfo.InvariantCulture);

                // Capped at 1: 18.5 of 20 gives 0.925, and 22 of 20 gives 1. A max of 0 gives 1
                // for a positive score and NaN for a score of 0.
                if(scorevalue > maxscorevalue)
                {
                    return 1;
                } 
                else
                {
                    return (scorevalue / maxscorevalue);
                }



            }
            set { }
        }

        [JsonIgnore]
        public string testColor {
            get
            {
                // Only the exact string "#76EE00" maps to green; any other colour, including null
                // or the same hex in lower case, maps to yellow.
                if(color == "#76EE00")
                {
                    return "#30d158";
                } else
                {
                    return "#ffcc22";
                }
            }
            set { }
        }
}
}
