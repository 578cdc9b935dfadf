/*
 * Phrase group inside a PhraseGroupList, with an int Settings value, timestamps and its
 * PhraseValue rows; PhraseValues begins as an empty HashSet.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    public class PhraseGroup
    {
        public PhraseGroup()
        {
            this.PhraseValues = new HashSet<PhraseValue>();
        }
    
        public int Id { get; set; }
        public int PhraseGroupListId { get; set; }
        public int Settings { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// Named UpdatedDateTime, while Firm, Profile and MasterList use the name ModifiedDateTime
        /// for their change timestamp.
        /// </summary>
        public System.DateTime UpdatedDateTime { get; set; }
    
        public virtual PhraseGroupList PhraseGroupList { get; set; }
        public virtual ICollection<PhraseValue> PhraseValues { get; set; }
    }
}
