using System.Collections.ObjectModel;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>A named entity (company, person, ...) found in the document, with where it stands.</summary>
    public class Entity
    {
        public string Display { get; set; }
        public string Id { get; set; }
        public string EntityType { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ABN { get; set; }
        public string ACN { get; set; }
        public string Class { get; set; }
        public string CompanyType { get; set; }
        /// <summary>
        /// Dates are kept as the text received; nothing here parses them.
        /// </summary>
        public string CurrentNameStartDate { get; set; }
        public string DateOfRegistration { get; set; }
        public string DisplayName { get; set; }
        public string FormerNames { get; set; }
        public string ModifiedSinceLastReport { get; set; }
        public string PreviousStateOfRegistration { get; set; }
        public string Status { get; set; }
        public string SubClass { get; set; }
        public string TypeName { get; set; }
        public string UserText { get; set; }
        public string StateRegistrationNumber { get; set; }
        public string BusinessNameStatus { get; set; }
        public string DateOfCancellation { get; set; }
        public string FormerStateNumber { get; set; }
        public string RenewalDate { get; set; }
        public string CompanyURL { get; set; }
        public string CompanyDate { get; set; }

        /// <summary>
        /// Null until InitOffsets is called.
        /// </summary>
        public Collection<Offset> Offsets { get; private set; }

        public void InitOffsets(Collection<Offset> offsets)
        {
            // Keeps the caller's collection itself, so later changes to it show here; a null
            // argument leaves Offsets null.
            Offsets = offsets;
        }
    }
}
