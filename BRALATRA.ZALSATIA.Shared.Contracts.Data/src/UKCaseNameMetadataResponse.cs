/*
 * Describes a case name record keyed by an integer ID; setting NormalizedCaseName also rebuilds
 * NormalizedCaseNameArray, which is not serialized, so deserializing the name restores the array
 * through this setter.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "UKCaseNameMetadataResponse", Namespace = "")]
    public class UKCaseNameMetadataResponse
    {
        private string _normalizedCaseName;
        [DataMember(Name = "ID", Order = 1)]
        public int ID { get; set; }
        [DataMember(Name = "Title", Order = 2)]
        public string Title { get; set; }
        [DataMember(Name = "CaseName", Order = 3)]
        public string CaseName { get; set; }
        [DataMember(Name = "NormalizedCaseName", Order = 4)]
        public string NormalizedCaseName
        {
            get
            {
                return _normalizedCaseName;
            }
            // Assigning the array directly does not change this string, so set the string to keep
            // the two matched.
            set
            {
                _normalizedCaseName = value;
                NormalizedCaseNameArray = ToIntArray(value);
            }
        }
        [DataMember(Name = "PGuid", Order = 5)]
        public string PGuid { get; set; }
        public int[] NormalizedCaseNameArray { get; set; }


        /// <summary>
        /// "abc" becomes [97, 98, 99]; null becomes an empty array.
        /// </summary>
        private static int[] ToIntArray(string input)
        {
            return (input ?? String.Empty).ToCharArray().Select(x => (int)x).ToArray();
        }
    }
}
