/*
 * Lookup entity with a Type string and the GroupRisk rows linked through GroupRisk.RiskType1; that
 * collection starts empty.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System;
    using System.Collections.Generic;

    public class RiskType
    {
        public RiskType()
        {
            this.GroupRisks = new HashSet<GroupRisk>();
        }

        public int Id { get; set; }
        public string Type { get; set; }
    
        public virtual ICollection<GroupRisk> GroupRisks { get; set; }
    }
}
