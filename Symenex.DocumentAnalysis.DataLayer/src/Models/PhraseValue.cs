namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    
    /// <summary>
    /// One phrase of a phrase group, marked proper or improper.
    /// </summary>
    public class PhraseValue
    {
        public int Id { get; set; }
        public int PhraseGroupId { get; set; }
        public string Phrase { get; set; }
        public bool IsProper { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
    
        public virtual PhraseGroup PhraseGroup { get; set; }
    }
}
