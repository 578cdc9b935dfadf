/*
 * Risk setting row for a Group. The int properties RiskObjectToCount and RiskType carry plain
 * values, while the related objects are reached through RiskObjectToCount1 and RiskType1.
 */
namespace Symenex.DocumentAnalysis.DataLayer.Models
{
    public class GroupRisk
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int RiskObjectToCount { get; set; }
        public int RiskType { get; set; }
        public int RiskCorrection { get; set; }
        public bool InTotal { get; set; }
    
        public virtual Group Group { get; set; }
        public virtual RiskObjectToCount RiskObjectToCount1 { get; set; }
        public virtual RiskType RiskType1 { get; set; }
    }
}
