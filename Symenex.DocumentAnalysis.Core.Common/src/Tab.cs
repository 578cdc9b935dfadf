/*
 * A serializable tab stop whose alignment, leader and position are kept as raw strings.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class Tab
    {
        /// <summary>
        /// Properties start as empty strings rather than null, so ToString never prints a null and
        /// EmitDefaultValue, which skips only null, still writes them.
        /// </summary>
        public Tab()
        {
            Pos = string.Empty;
            Leader = string.Empty;
            Adjustment = string.Empty;
        }
        [DataMember(EmitDefaultValue = false)]
        public string Adjustment { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Leader { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Pos { get; set; }
        public override string ToString()
        {
            return $"Adjustment[{Adjustment}] Leader[{Leader}] Position[{Pos}]";
        }
    }
}
