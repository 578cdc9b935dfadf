/*
 * Records where a field starts in a document, by paragraph and character index, together with its
 * field code, instruction text and state flags. Members marked DataMember are serialized under the
 * shared data contract; NumberingElement and Id are not, so they are lost across serialization.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.documents.example/2015/shared")]
    public class Field
    {
        public Field(int paragraphIndex, int characterIndex, bool fldLock)
        {
            ParagraphIndex = paragraphIndex;
            CharacterIndex = characterIndex;
            // A new field always starts with EFieldCode.Empty, while InstrText stays null until
            // set.
            FieldCode = EFieldCode.Empty;
            Lock = fldLock;
        }

        [DataMember] public int ParagraphIndex { get; private set; }
        [DataMember] public int CharacterIndex { get; private set; }
        [DataMember] public EFieldCode FieldCode { get; set; }
        [DataMember] public string InstrText { get; set; }
        [DataMember] public bool IsInstrText { get; set; }
        [DataMember] public bool AfterSeparator { get; set; }
        [DataMember] public bool Lock { get; set; }
        [DataMember] public bool FieldData { get; set; }
        public NumberingElement NumberingElement { get; set; }
        public int Id { get; set; }
    }
}
