/*
 * Wires the client's object graph into the TypeContainer. The configuration and the HTTP handler
 * are registered as ready-made instances, and each interface is mapped to its implementation. The
 * cascading fetcher is registered as its concrete type, and its constructor asks for
 * IEnumerable<LicenseInfoFetcher>, which the two fetcher registrations under that base type
 * supply. The token and key stores are requested by the offline fetcher and by both persisters.
 */
using System;
using System.Net.Http;
using Belrorix.Licensing.Client.Clients;
using Belrorix.Licensing.Client.Configuration;
using Belrorix.Licensing.Client.Fetchers;
using Belrorix.Licensing.Client.Persisters;
using Belrorix.Licensing.Client.Stores;
using Belrorix.Licensing.Client.Validators;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client
{
    internal static class Registrations
    {
        public static void Configure(this TypeContainer container, string storageDirectory, string authority,
            HttpMessageHandler handler)
        {
            var i = new ConfigurationInformation(storageDirectory, authority);
            container.RegisterInstance(i);
            container.RegisterInstance(handler);
            container.Register<CascadingLicenseInfoFetcher>();
            // The online and offline fetchers share the LicenseInfoFetcher key so that the
            // cascading fetcher can receive them as one sequence.
            container.Register<LicenseInfoFetcher, OnlineLicenseInfoFetcher>();
            container.Register<LicenseInfoFetcher, OfflineLicenseInfoFetcher>();
            container.Register<IStore<StoreToken>, TokenStore>();
            container.Register<IStore<SecurityKey>, RsaSecurityKeyStore>();
            // The action sets a 15-second Timeout on the resolved instance; the token client and
            // the server license validator get the same limit.
            container.Register<IDiscoveryClient, DiscoveryClient>(client => client.Timeout = TimeSpan.FromSeconds(15));
            container.Register<ITokenClient, TokenClient>(client => client.Timeout = TimeSpan.FromSeconds(15));
            container.Register<IStoringPersister, StoringPersister>();
            container.Register<IDeletingPersister, DeletingPersister>();
            container.Register<IIdentityPersister, IdentityPersister>();
            container.Register<IJwtLicenseValidator, JwtLicenseValidator>();
            container.Register<IFailedLicenseValidator, FailedLicenseValidator>();
            container.Register<IServerLicenseValidator, ServerLicenseValidator>(validator =>
                validator.Timeout = TimeSpan.FromSeconds(15));
        }
    }
}
