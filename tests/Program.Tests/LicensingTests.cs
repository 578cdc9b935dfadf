using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Belrorix.Licensing.Client;
using Belrorix.Licensing.Client.Configuration;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Responses;
using Belrorix.Licensing.Client.Stores;
using Belrorix.Licensing.Client.Validators;
using Microsoft.IdentityModel.Tokens;
using Symenex.Licensing;
using Xunit;

namespace Program.Tests
{
    public class LicensingTests
    {
        private const string Authority = "https://licence.test";
        /// <summary>
        /// New 2048-bit keys on each run. ExportParameters(true) includes the private part, which
        /// is needed for signing.
        /// </summary>
        private static readonly RSAParameters TestKey = new RSACryptoServiceProvider(2048).ExportParameters(true);
        private static readonly RSAParameters OtherKey = new RSACryptoServiceProvider(2048).ExportParameters(true);

        // Stand-in for the licence server (and every other site): refuses each request, nothing leaves the process.
        private class RefusingHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct) =>
                Task.FromResult(new HttpResponseMessage(HttpStatusCode.ServiceUnavailable));
        }

        /// <summary>
        /// The audience is Authority + "/resources" and the token becomes valid two hours before it
        /// expires. The claims match AccessTokenRequest("cid", "KEY", "sc").
        /// </summary>
        private static string Token(RSAParameters signer, string issuer, DateTime expires) =>
            new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(issuer, Authority + "/resources",
                new[] { new Claim("client_id", "cid"), new Claim("sub", "KEY"), new Claim("scope", "sc") },
                expires.AddHours(-2), expires, new SigningCredentials(new RsaSecurityKey(signer), SecurityAlgorithms.RsaSha256)));

        private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        [Theory]
        [InlineData("expired", "InvalidExpired")]
        [InlineData("issuer", "InvalidIssuer")]
        [InlineData("signature", "InvalidSignature")]
        public void StoredToken_WithFault_IsRefusedAndDeleted(string fault, string expectedStatus)
        {
            // Each case breaks exactly one thing: the token expired an hour ago, the issuer is
            // another one, or it is signed with OtherKey.
            string token = Token(fault == "signature" ? OtherKey : TestKey, fault == "issuer" ? "https://other.test" : Authority,
                fault == "expired" ? DateTime.UtcNow.AddHours(-1) : DateTime.UtcNow.AddHours(1));
            // Only the modulus and exponent are kept, which is the public key as the client stores
            // it.
            var publicKey = new RsaSecurityKey(new RSAParameters { Modulus = TestKey.Modulus, Exponent = TestKey.Exponent });

            var status = new TokenValidator(Authority, publicKey).ValidateAccessToken(token, new AccessTokenRequest("cid", "KEY", "sc"));
            Assert.Equal(expectedStatus, status.SignatureValidationStatus.ToString());
            Assert.False(status.IsValid);

            // A new storage folder for each case, so tokens from other cases cannot be picked up.
            var info = new ConfigurationInformation(TempDir(), Authority);
            new TokenStore(info).Put(new StoreToken(token, string.Empty));
            new RsaSecurityKeyStore(info).Put(publicKey);
            // The refusing handler stops any online refresh, so the client has to judge the stored
            // token alone.
            var client = new LicenseClient("cid", info.StorageDirectory, Authority, new RefusingHandler());
            Assert.False(client.IsLicenseValid("KEY", "sc").IsValid);
            // A stored token that fails validation is deleted, not kept.
            Assert.False(File.Exists(Path.Combine(info.StorageDirectory, "token.json")));
        }

        [Fact]
        public async Task FailedAndCascadingValidators_Refuse()
        {
            // A cascade with no validators is rejected when it is constructed.
            Assert.Throws<ArgumentException>(() => new CascadingValidator());
            var info = new ConfigurationInformation(TempDir(), Authority);
            var request = new AccessTokenRequest("cid", "KEY", "sc");
            var deleting = new DeletingPersister(new TokenStore(info), new RsaSecurityKeyStore(info));
            var failed = new FailedLicenseValidator(deleting);
            var server = new ServerLicenseValidator(info, new IdentityPersister(), new RefusingHandler());

            // The server validator gets 503 and refuses, so the result comes from the failed
            // validator with error code "unav".
            var result = await new CascadingValidator(server, failed).IsValidAsync(LicenseFetchResponse.GetInvalidResult(request), CancellationToken.None);
            Assert.False(result.AccessTokenIsValid);
            Assert.Equal("unav", result.ClaimResponse.ResponseForProduct("sc").ErrorCode);
            // GetPersister(true) hands out the deleting persister; the server validator's
            // GetPersister(false) gives the identity persister.
            Assert.Same(deleting, failed.GetPersister(true));
            Assert.IsType<IdentityPersister>(server.GetPersister(false));

            // nothing stored: online fetch inconclusive, offline invalid, server validator refuses
            Assert.False(new LicenseClient("cid", info.StorageDirectory, Authority, new RefusingHandler()).IsLicenseValid("KEY", "sc").IsValid);
        }

        private static string WithChecksum(string body) =>
            body + "Q" + SymenexProductKey.ToHexWord(SymenexProductKey.CalculateChecksum(body));

        [Theory]
        [InlineData("", SymenexProductKeyError.GeneralOptionsTooShort)]
        [InlineData("CC-1234567-XT0-X-Q0000", SymenexProductKeyError.InvalidCheckOnlineCharacter)]
        [InlineData("CC-1234567-SX0-X-Q0000", SymenexProductKeyError.InvalidTelemetryCharacter)]
        [InlineData("CC-1234567-STX-X-Q0000", SymenexProductKeyError.InvalidTrialMonthCharacter)]
        [InlineData("CC-1234567-ST0-X-Q00", SymenexProductKeyError.CustomerSupportAndChecksumTooShort)]
        [InlineData("CC-1234567-ST0-X-Q0000", SymenexProductKeyError.BadChecksum)]
        [InlineData("ZZ-1234567-DT0-X-", SymenexProductKeyError.InvalidProduct)]
        [InlineData("CC-1234567-DTD-X-", SymenexProductKeyError.InvalidTrialMonth)]
        public void ProductKey_IsRejected(string key, SymenexProductKeyError expected)
        {
            // Keys ending in "-" get a correct checksum, so they get past the checksum check and
            // fail on the product or trial-month field.
            if (key.EndsWith("-")) key = WithChecksum(key);
            Assert.Equal(expected, new SymenexProductKey().CheckValidity(key, SymenexProduct.ContractCompanion));
            // The online check refuses the same keys.
            Assert.False(OnlineSymenexProductKey.IsValidKey(key, SymenexProduct.ContractCompanion, TempDir()));
        }

        [Fact]
        public void ProductMatching_UnknownNeverMatches()
        {
            // None never matches, not even against All.
            Assert.False(SymenexProductKey.IsMatch(SymenexProduct.None, SymenexProduct.All));
            Assert.False(SymenexProductKey.IsMatch(SymenexProduct.PatentCompanion, SymenexProduct.ContractCompanion));
            // The abbreviation of Contracts does not map back to a product.
            Assert.Equal(SymenexProduct.None, SymenexProductKey.GetProductFromAbbreviation(SymenexProductKey.GetAbbreviation(SymenexProduct.Contracts)));
        }
    }
}
