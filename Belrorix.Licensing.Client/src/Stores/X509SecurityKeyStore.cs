/*
 * Keeps the signing certificate in the current user's personal certificate store rather than in a
 * file, and finds it by a fixed subject name. Put adds a certificate, and Get returns the first
 * match after building its chain. Exists reports whether any match is present, and Delete removes
 * every match. Each operation opens and closes its own store handle.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Stores
{
    internal class X509SecurityKeyStore : IStore<X509SecurityKey>
    {
        private const string SubjectName = "BelrorixLicensing";

        public void Put(X509SecurityKey item)
        {
            var cert  = item.Certificate;
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            store.Close();
        }

        public X509SecurityKey Get()
        {
            var collection = GetCollection();

            // Get needs at least one match, so call Exists first. With several matches the first
            // one found is used, and a certificate whose chain does not build throws.
            if (!ValidateCertificate(collection[0]))
                throw new Exception("nooooooooooooooooooooooooooooooooooooope");
            return new X509SecurityKey(collection[0]);
        }

        public void Delete()
        {
            var split = GetCollection();
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);

            foreach (var cert in split)
            {
                store.Remove(cert);
            }
            store.Close();
        }

        public bool Exists() => GetCollection().Count > 0;

        private static X509Certificate2Collection GetCollection()
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // Passing false includes expired and untrusted certificates, so all filtering happens
            // in ValidateCertificate.
            var collection = store.Certificates.Find(
                X509FindType.FindBySubjectName,
                SubjectName,
                false
            );
            store.Close();
            return collection;
        }


        private static bool ValidateCertificate(X509Certificate2 cert)
        {
            // Revocation is checked against cached data only, for every certificate in the chain.
            var chain = new X509Chain
            {
                ChainPolicy =
                {
                    RevocationMode = X509RevocationMode.Offline,
                    RevocationFlag = X509RevocationFlag.EntireChain
                }
            };
            var valid = chain.Build(cert);
            return valid;
        }

    }
}
