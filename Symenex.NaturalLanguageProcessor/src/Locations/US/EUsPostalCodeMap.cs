/*
 * Zero-based field positions in a US postal code record; UnacceptableCity and ExpectedAddressee
 * share position 3.
 */
namespace Symenex.NaturalLanguageProcessor.Locations.US
{
    public enum EUsPostalCodeMap
    {
        ZipType = 0,
        City = 1,
        AcceptableCity = 2,
        UnacceptableCity = 3,
        ExpectedAddressee = 3,
        State = 4
    }
}
