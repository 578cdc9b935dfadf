using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.documents.example/2015/shared")]
    public class Field
    {
        /// <summary>
        /// FieldCode starts as EFieldCode.Empty and InstrText stays null until set; position and
        /// lock come only from this constructor.
        /// </summary>
        public Field(int paragraphIndex, int characterIndex, bool fldLock)
        {
            ParagraphIndex = paragraphIndex;
            CharacterIndex = characterIndex;
            FieldCode = EFieldCode.Empty;
            Lock = fldLock;
        }

        /// <summary>
        /// Position is fixed at construction because the setter is private; only the field code,
        /// text and flags change later.
        /// </summary>
        public int ParagraphIndex { get; private set; }
        public int CharacterIndex { get; private set; }
        public EFieldCode FieldCode { get; set; }
        public string InstrText { get; set; }
        public bool IsInstrText { get; set; }
        public bool AfterSeparator { get; set; }
        public bool Lock { get; set; }
        public bool FieldData { get; set; }
        public NumberingElement NumberingElement { get; set; }
        public int Id { get; set; }
    }
}
