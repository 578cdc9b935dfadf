/*
 * One entry of a MasterList, pairing AbbreviatedForm with ExpandedForm and holding the LoaRule and
 * ExpandRule strings plus creation and modification times.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;

    public class MasterListValue
    {
        public int Id { get; set; }
        public int MasterListId { get; set; }
        public string AbbreviatedForm { get; set; }
        public string ExpandedForm { get; set; }
        public string LoaRule { get; set; }
        public string ExpandRule { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
    
        public virtual MasterList MasterList { get; set; }
    }
}
