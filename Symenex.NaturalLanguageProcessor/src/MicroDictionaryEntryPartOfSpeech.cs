using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// A part of speech of a MicroDictionaryEntry, carried in its data contract.
    /// </summary>
    [DataContract]
    public class MicroDictionaryEntryPartOfSpeech
    {
    }
}
