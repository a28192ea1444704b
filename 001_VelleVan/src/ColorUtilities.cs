using System.Text;

namespace VelleVan
{
    public static class ColorUtilities
    {
        static readonly string[] SubjectColors = { "#FF6B6B", "#4ECDC4", "#FFB347", "#6C5CE7", "#2ECC71", "#3498DB", "#E84393", "#F1C40F" };

        /// <summary>
        /// A hex colour picked from the subject name, so one subject always gets the same colour.
        /// </summary>
        public static string GetSubjectColor(string subjectName)
        {
            int sum = 0;
            foreach (byte b in Encoding.UTF8.GetBytes(subjectName ?? ""))
            {
                sum += b;
            }
            return SubjectColors[sum % SubjectColors.Length];
        }
    }
}
