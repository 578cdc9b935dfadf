namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Engine record that detection groups may point to.
    /// </summary>
    public class MicroEngine
    {
        public MicroEngine()
        {
            this.Groups = new HashSet<Group>();
        }
    
        public int Id { get; set; }
        public string EngineName { get; set; }
    
        public virtual ICollection<Group> Groups { get; set; }
    }
}
