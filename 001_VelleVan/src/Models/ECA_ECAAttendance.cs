/*
 * Plain data classes for a student's grades, assignments, contacts, teacher, fees and payment
 * plans, with one lookup for missing assignments. Category totals hold rows that each wrap one
 * assignment with display text and colours, fee totals hold the individual fee lines, and
 * missing-assignment groups hold assignments under a category name that the lookup matches
 * against.
 */
using System;
using System.Collections.Generic;

namespace VelleVan.Models
{
    public class ECAAsignmentCategory {
        public string category { get; set; }
        public int totalPoints { get; set; }
        public int earnedPoints { get; set; }
        public double percentage { get; set; }
        /// <summary>
        /// Each row pairs one assignment with the strings used to show it.
        /// </summary>
        public List<ECASignmentRow> signmentRows { get; set; }
    }

    public class ECASignmentRow
    {
        public ECAAssignment assignment { get; set; }
        /// <summary>
        /// Grade text kept as a string, apart from the numeric points on the wrapped assignment.
        /// </summary>
        public string displayGradePoints { get; set; }
        public string backgroundColor { get; set; }
        public string textColor { get; set; }
    }

    public class ECAClassGrade
    {
        public string quarter { get; set; }
        public string semester { get; set; }
        public decimal quarterGrade { get; set; }
        public decimal semesterGrade { get; set; }
    }

    public class ECAAssignment {
        public int assignmentID { get; set; }
        public int fk_termID { get; set; }
        public string category { get; set; }
        public string assignmentGroup { get; set; }
        public string assignmentName { get; set; }
        public decimal gradePoints { get; set; }
        public decimal totalPoints { get; set; }
        public DateTime modifiedDate { get; set; }
    }

    public class ECAContact
    {
        public string lastName { get; set; }
        public string firstName { get; set; }
        public string contactRelationship { get; set; }
        public string homePhone { get; set; }
        public string homeStreetAddress { get; set; }
        public string homeCity { get; set; }
        public string homeState { get; set; }
        public string homeZIP { get; set; }
        public string mobilePhone { get; set; }
        public string workPhone { get; set; }
        public string email { get; set; }
        public int contactPriority { get; set; }
        public bool isLivingWithStudent { get; set; }
    }

    public class ECAStudentData
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public decimal gpa { get; set; }
        public string houseSponsor { get; set; }
        public int gradeLevel { get; set; }

    }

    public class ECATeacher
    {
        public string displayName { get; set; }
        public string department { get; set; }
        public string email { get; set; }
    }

    public class ECAFees
    {
        public decimal creditBalance { get; set; }
        public decimal totalBalance { get; set; }
        /// <summary>
        /// The individual fee lines behind the credit and total balances above.
        /// </summary>
        public List<ECAFee> fees { get; set; }  
    }

    public class ECAFee {
        public int feetypeID { get; set; }
        public int studentfeeID { get; set; }
        public string description { get; set; }
        public DateTime transactionDate { get; set; }
        public DateTime postedDate { get; set; }
        /// <summary>
        /// Due date, debit and credit are nullable, so a fee line can leave any of them unset.
        /// </summary>
        public DateTime? dueDate { get; set; }
        public decimal? debit { get; set; }
        public decimal? credit { get; set; }
        public decimal balance { get; set; }
        public string note { get; set; }
    }

    public class ECAPaymentDisplayView
    {
        public int paymentID { get; set; }
        public string title { get; set; }
        public int dueGroup { get; set; }
        public string totalAmount { get; set; }
        public string dueString { get; set; }
        public string scheduleString { get; set; }
        public List<string> feesCovered { get; set; }
    }


    /// <summary>
    /// Groups missing assignments under a category name that is compared with
    /// ECAAssignment.category.
    /// </summary>
    public class ECAMissingAssignmentCategory
    {
        public string categoryName { get; set; }
        public List<ECAAssignment> missingAssignments { get; set; }
        /// <summary>
        /// Reads only the list passed in, not this instance, and returns the missing entries whose
        /// category and name both match the given assignment.
        /// </summary>
        public List<ECAAssignment> getMissingFromSet(List<ECAMissingAssignmentCategory> categories, ECAAssignment a)
        {
            // Exact string match; if two groups share a name, only the first in list order is
            // searched.
            var category = categories.Find(c => c.categoryName == a.category);
            if (category == null)
            {
                // An unknown category gives an empty list rather than null, so callers can test
                // Count.
                return new List<ECAAssignment>();
            }
            // Can return several entries; for example, a "Homework" group holding two items named
            // "HW2" returns both for an assignment named "HW2".
            return category.missingAssignments.FindAll(m => m.assignmentName == a.assignmentName);
        }
    }
}
