/*
 * Lookup entity holding an ObjectToCount string and the GroupRisk rows that refer to it through
 * GroupRisk.RiskObjectToCount1.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    using System.Collections.Generic;

    public class RiskObjectToCount
    {
        public RiskObjectToCount()
        {
            this.GroupRisks = new HashSet<GroupRisk>();
        }

        public int Id { get; set; }
        public string ObjectToCount { get; set; }
    
        public virtual ICollection<GroupRisk> GroupRisks { get; set; }
    }
}
