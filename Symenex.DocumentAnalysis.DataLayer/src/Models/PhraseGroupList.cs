namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Named list of phrase groups belonging to a profile.
    /// </summary>
    public class PhraseGroupList
    {
        /// <summary>
        /// PhraseGroups starts empty, never null, so groups can be added to a new list at once.
        /// </summary>
        public PhraseGroupList()
        {
            this.PhraseGroups = new HashSet<PhraseGroup>();
        }
    
        public int Id { get; set; }
        public string ProfileId { get; set; }
        public string Name { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
    
        public virtual Profile Profile { get; set; }
        public virtual ICollection<PhraseGroup> PhraseGroups { get; set; }
    }
}
