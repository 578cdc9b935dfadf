/*
 * User entity with a string Guid, a subscription id and a creation time, plus the Profiles
 * belonging to it, a set the constructor starts empty.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    public class User
    {
        public User()
        {
            this.Profiles = new HashSet<Profile>();
        }
    
        public int Id { get; set; }
        public string Guid { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public string SubscriptionId { get; set; }
    
        public virtual ICollection<Profile> Profiles { get; set; }
    }
}
