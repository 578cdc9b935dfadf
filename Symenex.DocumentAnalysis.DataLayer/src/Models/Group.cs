/*
 * Group entity with a name, an engine name, an optional MicroEngine link and two flags, plus
 * collections of its GroupRisk and Tile_Group rows, both created empty by the constructor.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Group
    {
        public Group()
        {
            this.GroupRisks = new HashSet<GroupRisk>();
            this.Tile_Group = new HashSet<Tile_Group>();
        }
    
        public int Id { get; set; }
        public string GroupName { get; set; }
        public string EngineName { get; set; }
        /// <summary>
        /// Nullable, so a group row may hold no MicroEngine id at all.
        /// </summary>
        public Nullable<int> MicroEngineId { get; set; }
        public bool AllowForget { get; set; }
        public bool DoubleHighlight { get; set; }
    
        public virtual MicroEngine MicroEngine { get; set; }
        public virtual ICollection<GroupRisk> GroupRisks { get; set; }
        public virtual ICollection<Tile_Group> Tile_Group { get; set; }
    }
}
