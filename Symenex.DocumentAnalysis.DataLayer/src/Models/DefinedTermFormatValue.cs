/*
 * Single value row that points both to a DefinedTermFormat and to a DefinedTermDescriptionGroup,
 * each reachable through a virtual navigation property.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;

    public class DefinedTermFormatValue
    {
        public int Id { get; set; }
        public int DefinedTermId { get; set; }
        public int GroupId { get; set; }
        public string Value { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
    
        public virtual DefinedTermDescriptionGroup DefinedTermDescriptionGroup { get; set; }
        public virtual DefinedTermFormat DefinedTermFormat { get; set; }
    }
}
