/*
 * Returns the license result for a single named product.
 */
namespace Belrorix.Licensing.Client.Responses
{
    public interface ILicenseClientAggregateResponse
    {
        LicenseClientResponse ResponseForProduct(string product);
    }
}
