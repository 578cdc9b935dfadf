/*
 * Carries the eight text values of a message rule to and from serialized data, with no logic of
 * its own.
 */
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Under DataContract only members marked DataMember are serialized, so a property added
    /// without the attribute is left out.
    /// </summary>
    [DataContract]
    public class MessageRule
    {
        [DataMember]
        public string Targets { get; set; }

        [DataMember]
        public string Suppressors { get; set; }

        [DataMember]
        public string SuppressorBothWin { get; set; }

        [DataMember]
        public string TargetBothWin { get; set; }

        [DataMember]
        public string SuppressorWin { get; set; }

        [DataMember]
        public string TargetWin { get; set; }

        [DataMember]
        public string SuppressorLoss { get; set; }

        [DataMember]
        public string TargetLoss { get; set; }
    }
}
