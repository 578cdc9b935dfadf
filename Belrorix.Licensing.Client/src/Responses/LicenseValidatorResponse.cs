/*
 * Turns validation results into per-product answers. ProductClaim parses a claim string made of a
 * product, a status and, for status val, an expiry in Unix seconds. LicenseClientResponse is the
 * public view of one product, built either from a claim or directly. LicenseValidatorResponse
 * pairs the token-level verdict with an aggregate of these answers.
 */
using System;
using System.Collections.Generic;

namespace Belrorix.Licensing.Client.Responses
{
    internal class LicenseValidatorResponse
    {
        /// <summary>
        /// A null claim list becomes an empty one, so the aggregate reports every product as
        /// invalid instead of failing.
        /// </summary>
        public LicenseValidatorResponse(
            bool accessTokenIsValid,
            IEnumerable<ProductClaim> claims = null) :
            this(
                accessTokenIsValid,
                new LicenseClientAggregateResponse(claims ?? new List<ProductClaim>())
            ) { }

        public LicenseValidatorResponse(
            bool                       accessTokenIsValid,
            ILicenseClientAggregateResponse response)
        {
            this.AccessTokenIsValid = accessTokenIsValid;
            // The aggregate is required; null throws ArgumentNullException.
            this.ClaimResponse = response ?? throw new ArgumentNullException(nameof(response));
        }

        public bool AccessTokenIsValid { get; }

        public ILicenseClientAggregateResponse ClaimResponse { get; }
    }

    internal class ProductClaim
    {
        public ProductClaim(string claim, DateTime validAfter)
        {
            if (claim == null)
            {
                throw new ArgumentNullException(nameof(claim));
            }

            this.ValidAfter = validAfter;

            // Splits on single spaces, so "alpha val 1800" gives three parts. Doubled spaces
            // produce empty parts and shift the fields, and any parts after the third are ignored.
            var parts = claim.Split(new[] {' '});
            if (parts.Length < 2)
            {
                throw new ArgumentException(
                    "Product claim must have at least two parts");
            }

            this.Product    = parts[0];
            this.StatusCode = parts[1];

            // Only the exact, case-sensitive status val reads an expiry, and it needs a numeric
            // third part given in Unix seconds, or parsing throws. Any other status, e.g. "alpha
            // exp", sets ValidBefore equal to validAfter, which leaves an empty window.
            ValidBefore = StatusCode == "val" ?
                Microsoft.IdentityModel.Tokens.EpochTime.DateTime(long.Parse(parts[2])) :
                validAfter;
        }

        private ProductClaim(
            string   product,
            string   statusCode,
            DateTime validAfter,
            DateTime validBefore)
        {
            Product = product;
            StatusCode = statusCode;
            ValidAfter = validAfter;
            ValidBefore = validBefore;
        }

        public string Product { get; }

        public string StatusCode { get; }

        public DateTime ValidAfter { get; }

        public DateTime ValidBefore { get; }

        /// <summary>
        /// Uses local time; start and end each read the clock separately.
        /// </summary>
        public static ProductClaim Invalid(string product) =>
            new ProductClaim(product, "unav", DateTime.Now, DateTime.Now);

        public static ProductClaim Valid(string product) =>
            new ProductClaim(product, "val", DateTime.Now, DateTime.Now.AddDays(30.0));
    }

    public class LicenseClientResponse
    {
        /// <summary>
        /// A default expiration means thirty days from now. ValidStart is the construction time,
        /// and errorCode defaults to empty.
        /// </summary>
        public LicenseClientResponse(
            bool     isValid,
            DateTime expiration = default(DateTime),
            string   errorCode  = "")
        {
            IsValid = isValid;
            var dateTime = expiration == default(DateTime) ?
                DateTime.Now.AddDays(30.0) :
                expiration;
            ValidEnd = dateTime;
            ValidStart = DateTime.Now;
            ErrorCode = errorCode;
        }

        internal LicenseClientResponse(ProductClaim claim)
        {
            // Only the status val counts as valid. ErrorCode holds the raw status in every case,
            // so a valid product reports val as its code.
            IsValid = claim.StatusCode == "val";
            ErrorCode = claim.StatusCode;
            ValidEnd = claim.ValidBefore;
            ValidStart = claim.ValidAfter;
        }

        public bool IsValid { get; }

        public string ErrorCode { get; }

        public DateTime ValidStart { get; }

        public DateTime ValidEnd { get; }

        public override string ToString() =>
            $"{nameof(IsValid)}: {IsValid}, {nameof(ErrorCode)}: {ErrorCode}, {nameof(ValidStart)}: {ValidStart}, {nameof(ValidEnd)}: {ValidEnd}";
    }
}
