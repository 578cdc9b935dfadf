/*
 * Profile entity identified by a string Guid, with no int Id. It may belong to a User and to a
 * Firm, both optional because UserId and FirmId are nullable. It owns Resources,
 * DefinedTermFormats, MasterLists and PhraseGroupLists, and all four are created as empty
 * HashSets, so a new profile can be filled without null checks.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Profile
    {
        public Profile()
        {
            this.Resources = new HashSet<Resource>();
            this.DefinedTermFormats = new HashSet<DefinedTermFormat>();
            this.MasterLists = new HashSet<MasterList>();
            this.PhraseGroupLists = new HashSet<PhraseGroupList>();
        }
    
        public string Guid { get; set; }
        public Nullable<int> UserId { get; set; }
        public Nullable<int> FirmId { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
    
        public virtual ICollection<Resource> Resources { get; set; }
        public virtual ICollection<DefinedTermFormat> DefinedTermFormats { get; set; }
        public virtual Firm Firm { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<MasterList> MasterLists { get; set; }
        public virtual ICollection<PhraseGroupList> PhraseGroupLists { get; set; }
    }
}
