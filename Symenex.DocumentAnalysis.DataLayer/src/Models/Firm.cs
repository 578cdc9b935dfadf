/*
 * Firm entity carrying subscription and customer ids plus timestamps; its Profiles collection
 * starts as an empty HashSet, so profiles can be added to a new firm straight away.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Firm
    {
        public Firm()
        {
            this.Profiles = new HashSet<Profile>();
        }
    
        public int Id { get; set; }
        public string SubscriptionId { get; set; }
        public string CustomerId { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public System.DateTime ModifiedDateTime { get; set; }
    
        public virtual ICollection<Profile> Profiles { get; set; }
    }
}
