using System;
using System.Collections.Generic;

namespace Symenex.Licensing
{
    internal static class ProductAbbreviations
    {
        public const int AbbreviationLength = 2;
        public const string AbbreviationNone = "NA";
        public const string AbbreviationAll = "AL";
        public const string AbbreviationPatentCompanion = "PA";
        public const string AbbreviationThreeBClean = "3B";
        public const string AbbreviationDocXtools = "DX";
        public const string AbbreviationDocXtoolsCompanion = "DC";
        public const string AbbreviationContractCompanion = "CC";
        [Obsolete("Use AbbreviationWritingCompanion instead")]
        public const string AbbreviationAbbrCompanion = "AC";
        public const string AbbreviationWritingCompanion = "WC";
        public const string AbbreviationContractCompanionSimple = "CS";

        private static readonly Dictionary<SymenexProduct, string> AbbreviationByProduct = new Dictionary<SymenexProduct, string>
        {
            {SymenexProduct.None, AbbreviationNone},
            {SymenexProduct.All, AbbreviationAll},
            {SymenexProduct.PatentCompanion, AbbreviationPatentCompanion},
            {SymenexProduct.ThreeBClean, AbbreviationThreeBClean},
            {SymenexProduct.DocXtools, AbbreviationDocXtools},
            {SymenexProduct.DocXtoolsCompanion, AbbreviationDocXtoolsCompanion},
            {SymenexProduct.ContractCompanion, AbbreviationContractCompanion},
            {SymenexProduct.WritingCompanion, AbbreviationWritingCompanion},
            {SymenexProduct.ContractCompanionSimple, AbbreviationContractCompanionSimple}
        };

        private static readonly Dictionary<string, SymenexProduct> ProductByAbbreviation = new Dictionary<string, SymenexProduct>(StringComparer.OrdinalIgnoreCase)
        {
            {AbbreviationNone, SymenexProduct.None},
            {AbbreviationAll, SymenexProduct.All},
            {AbbreviationPatentCompanion, SymenexProduct.PatentCompanion},
            {AbbreviationThreeBClean, SymenexProduct.ThreeBClean},
            {AbbreviationDocXtools, SymenexProduct.DocXtools},
            {AbbreviationDocXtoolsCompanion, SymenexProduct.DocXtoolsCompanion},
            {AbbreviationContractCompanion, SymenexProduct.ContractCompanion},
            {AbbreviationWritingCompanion, SymenexProduct.WritingCompanion},
            {AbbreviationContractCompanionSimple, SymenexProduct.ContractCompanionSimple}
        };


        // get the abbreviation for a product
        public static string GetAbbreviation(SymenexProduct product)
        {
            if (!AbbreviationByProduct.TryGetValue(product, out var returnValue) || string.IsNullOrEmpty(returnValue) || returnValue.Length != AbbreviationLength)
            {
                returnValue = AbbreviationNone;
            }

            return returnValue;
        }

        // given an abbreviation, get the matching product
        public static SymenexProduct GetProductFromAbbreviation(string abbreviation)
        {
            if (!ProductByAbbreviation.TryGetValue(abbreviation, out var productValue))
                productValue = SymenexProduct.None;

            return productValue;
        }

        // does 'key', from a license key, equal 'myProduct'
        public static bool IsMatch(SymenexProduct key, SymenexProduct myProduct)
        {
            // test to see if the product is "All".  Note SideLine's product is set to 'None', which will never pass this boolean
            // test.  Good.

            // first check for obvious failures
            if (key == SymenexProduct.None || myProduct == SymenexProduct.None) return false;

            // either product being all makes this matching go through
            if (key == SymenexProduct.All || myProduct == SymenexProduct.All) return true;

            return (key == myProduct);
        }
    }
}
