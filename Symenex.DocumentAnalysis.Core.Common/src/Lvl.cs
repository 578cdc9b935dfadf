/*
 * Describes one level of a list definition: its start value, number format, level text,
 * justification and restart settings. Start is normalized on every assignment, LvlRepresentation
 * derives the level placeholder from Ilvl, and NumberStyle maps the NumFmt string to
 * ENumberingPatternType flags through ConvertToNumberStyle. GetCopy is what AbstractNum uses so
 * that its copies hold their own Lvl objects.
 */
using System;

namespace Symenex.DocumentAnalysis.Core.Common
{
    public class Lvl
    {
        public string Ilvl { get; set; }

        private string _start;
        public string Start
        {
            get { return _start; }
            set
            {
                // Any value that is not a whole number from 0 to Int16.MaxValue falls back to "1":
                // "007" becomes "7", while "-3", "40000", "a" or null all become "1".
                _start = "1";
                int startInt;
                if (Int32.TryParse(value, out startInt) && startInt <= Int16.MaxValue && startInt >= 0)
                {
                    _start = startInt.ToString();
                }
            }
        }
  
        public string NumFmt { get; set; }
        public string PStyle { get; set; }
        public string LvlText { get; set; }
        public string LvlJc { get; set; }
        public string LvlRestart { get; set; }
        public Indent Indent { get; set; }
        public FontAttributesWithOffState Attributes { get; set; }
        public bool IsLgl { get; set; }

        public Lvl(string ilvl)
        {
            LvlJc = string.Empty;
            LvlText = string.Empty;
            LvlRestart = string.Empty;
            PStyle = string.Empty;
            NumFmt = string.Empty;
            // Assigning through the property runs the same normalization as any later assignment.
            Start = "1";
            Ilvl = ilvl;
            IsLgl = false;
        }

        /// <summary>
        /// Level placeholder, e.g. "%1"
        /// </summary>
        public string LvlRepresentation
        {
            get
            {
                var representation = string.Empty;
                if (string.IsNullOrEmpty(Ilvl))
                {
                    return representation;
                }
                int ilvlInt;
                // A non-numeric Ilvl yields an empty placeholder, just as a null or empty one
                // does; Ilvl "8" gives "%9".
                if (Int32.TryParse(Ilvl, out ilvlInt))
                {
                    // if ilvl = 0, the representation = %1
                    representation = string.Format("%{0}", ilvlInt + 1);
                }
                return representation;
            }
        }

        public ENumberingPatternType NumberStyle
        {
            get
            {
                // Computed on every read, so it follows later changes to NumFmt.
                return ConvertToNumberStyle(NumFmt);
            }
        }

        public static ENumberingPatternType ConvertToNumberStyle(string nfc)
        {
            // Format names not listed here, including null, fall to the default and are treated as
            // plain numeric; only "255" maps to Unknown.
            switch (nfc)
            {
                case "decimal":
                    return ENumberingPatternType.Numeric;
                case "upperRoman":
                    return ENumberingPatternType.Roman | ENumberingPatternType.Uppercase;
                case "lowerRoman":
                    return ENumberingPatternType.Roman | ENumberingPatternType.Lowercase;
                case "upperLetter":
                    return ENumberingPatternType.Alpha | ENumberingPatternType.Uppercase;
                case "lowerLetter":
                    return ENumberingPatternType.Alpha | ENumberingPatternType.Lowercase;
                case "ordinal":
                    // The "ordinal" format is marked Cardinal, while "cardinalText" is marked
                    // Ordinal and "ordinalText" Cardinal; callers that test these flags depend on
                    // this mapping: NumberingFactory.GetPattern renders Cardinal from ListCardinal
                    // ("first") or, with Numeric, ListCardinalNumeric ("1st"), and Ordinal from
                    // ListOrdinal ("one").
                    return ENumberingPatternType.Numeric | ENumberingPatternType.Lowercase | ENumberingPatternType.Cardinal;
                case "cardinalText":
                    return ENumberingPatternType.Alpha | ENumberingPatternType.Mixedcase | ENumberingPatternType.Ordinal;
                case "ordinalText":
                    return ENumberingPatternType.Alpha | ENumberingPatternType.Mixedcase | ENumberingPatternType.Cardinal;
                case "decimalZero":
                    return ENumberingPatternType.Numeric | ENumberingPatternType.LeadingZeros;
                // The numeric codes "253" and "254" map to the same flags as "decimal" and
                // "decimalZero".
                case "253":
                    return ENumberingPatternType.Numeric;
                case "254":
                    return ENumberingPatternType.Numeric | ENumberingPatternType.LeadingZeros;
                case "255":
                    return ENumberingPatternType.Unknown;
                default:
                    return ENumberingPatternType.Numeric;
            }
        }

        public Lvl GetCopy()
        {
            // Start passes through its setter again, where an already normalized value comes out
            // the same.
            return new Lvl(Ilvl)
                {
                    LvlJc = LvlJc, 
                    LvlText = LvlText, 
                    LvlRestart = LvlRestart, 
                    PStyle = PStyle, 
                    NumFmt = NumFmt, 
                    Start = Start, 
                    Ilvl = Ilvl, 
                    IsLgl = IsLgl
                };
        }
    }
}
