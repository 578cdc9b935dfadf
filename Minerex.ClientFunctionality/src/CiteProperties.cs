/*
 * A plain set of string properties for the parts of a citation (case name, reporter, year,
 * section, pin page, parentheticals), with no logic or validation; each starts null.
 */
namespace Minerex.ClientFunctionality
{
    public class CiteProperties
    {
        #region Public Property Definitions
        public string Year { get; set; }
        /// <summary>
        /// The Dtc-prefixed values are kept apart from CaseName, PinPage, Section and
        /// Parenthetical, and nothing here links the pairs.
        /// </summary>
        public string DtcCaseName { get; set; }
        public string Section { get; set; }
        public string NextReporterPinPage { get; set; }
        public string NextReporterDtcPinPage { get; set; }
        public string ReporterPubDom { get; set; }
        public string ReporterPubDomLa { get; set; }
        public string ReporterPubDomLaPage { get; set; }
        public string DtcPinPage { get; set; }
        public string Reporter { get; set; }
        public string Parenthetical { get; set; }
        public string ChildParenthetical { get; set; }
        public string DtcSection { get; set; }
        public string DtcParenthetical { get; set; }
        public string PinPage { get; set; }
        public string SectionSymbol { get; set; }
        public string CaseName { get; set; }
        #endregion
    }
}
