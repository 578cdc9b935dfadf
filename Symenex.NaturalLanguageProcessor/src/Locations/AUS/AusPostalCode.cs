/*
 * Australian postcode whose CodeType is parsed from the given type name, staying Unknown when that
 * name is empty.
 */
namespace Symenex.NaturalLanguageProcessor.Locations.AUS
{
    public class AusPostalCode : PostalCode
    {
        public AusPostalCode(string postalCode, string codeType)
            : base(postalCode) 
        {
            if (!string.IsNullOrEmpty(codeType))
            {
                this.CodeType = PostalCode.GetCodeType(codeType);
            }
        }
    }
}
