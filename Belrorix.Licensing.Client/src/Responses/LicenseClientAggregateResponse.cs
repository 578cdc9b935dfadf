/*
 * Three ways to answer a per-product license question: a table built from parsed product claims, a
 * pass-through that reports every product valid, and a failing one that reports every product
 * invalid. The validators pick one of these based on their outcome.
 */
using System.Collections.Generic;

namespace Belrorix.Licensing.Client.Responses
{
    public class LicenseClientAggregateResponse : ILicenseClientAggregateResponse
    {
        private readonly Dictionary<string, LicenseClientResponse> responses =
            new Dictionary<string, LicenseClientResponse>();

        internal LicenseClientAggregateResponse(IEnumerable<ProductClaim> claims)
        {
            // Dictionary.Add throws if two claims name the same product.
            foreach (var item in claims)
            {
                this.responses.Add(item.Product, new LicenseClientResponse(item));
            }
        }

        public LicenseClientResponse ResponseForProduct(string product)
        {
            // Lookup is case-sensitive. An unknown product gets an invalid response with status
            // unav rather than null.
            if (!responses.TryGetValue(product, out var info))
            {
                return new LicenseClientResponse(ProductClaim.Invalid(product));
            }

            return info;
        }
    }

    public class PassThroughLicenseClientAggregateResponse : ILicenseClientAggregateResponse
    {
        /// <summary>
        /// Valid for thirty days from now, whatever the product name.
        /// </summary>
        public LicenseClientResponse ResponseForProduct(string product) =>
            new LicenseClientResponse(ProductClaim.Valid(product));
    }

    public class FailingLicenseClientAggregateResponse : ILicenseClientAggregateResponse
    {
        public LicenseClientResponse ResponseForProduct(string product) =>
            new LicenseClientResponse(ProductClaim.Invalid(product));
    }
}
