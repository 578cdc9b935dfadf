/*
 * Entity recording a version number string with the date it was updated.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    
    public class VersionHistory
    {
        public int Id { get; set; }
        public string VersionNumber { get; set; }
        public System.DateTime UpdatedDate { get; set; }
    }
}
