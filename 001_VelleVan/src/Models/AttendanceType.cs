namespace VelleVan.Models
{
    /// <summary>
    /// The kind of an attendance mark; CMS.GetAttendance maps each portal colour to one of these.
    /// </summary>
    public enum AttendanceType
    {
        Late,
        Unapproved,
        Unrecorded,
        Sick,
        Approved,
        Early,
        Present
    }
}
