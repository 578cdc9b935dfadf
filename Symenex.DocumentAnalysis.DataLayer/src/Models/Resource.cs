namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    
    /// <summary>
    /// One dictionary addendum of a profile, filed under a category and a resource type.
    /// </summary>
    public class Resource
    {
        public int Id { get; set; }
        public string ProfileId { get; set; }
        public int CategoryId { get; set; }
        public int ResourceTypeId { get; set; }
        public string Value { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
    
        public virtual Category Category { get; set; }
        public virtual Profile Profile { get; set; }
        public virtual ResourceType ResourceType { get; set; }
    }
}
