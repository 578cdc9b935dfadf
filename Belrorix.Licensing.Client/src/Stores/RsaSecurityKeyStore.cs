/*
 * Persists an RSA key as JSON of its RSAParameters, in a file named key under the configured
 * storage directory, and reads it back as an RsaSecurityKey. Certificate keys are reduced to their
 * public modulus and exponent before saving. A key saved from an X509SecurityKey therefore comes
 * back as a public-only RsaSecurityKey.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Belrorix.Licensing.Client.Configuration;
using Belrorix.Licensing.Client.Extensions;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace Belrorix.Licensing.Client.Stores
{
    internal class RsaSecurityKeyStore : Store<SecurityKey>
    {
        private const string KeyFilename = "key";

        public RsaSecurityKeyStore(ConfigurationInformation info)
            : base(info.StorageDirectory, RsaSecurityKeyStore.KeyFilename) { }

    public override void Put(SecurityKey key)
    {
      var parameters = RsaSecurityKeyStore.GetParameters(key);
      if (parameters == null)
        return;
      // The directory must already exist, since it is not created here. An existing file is
      // overwritten.
      if (!DirectoryExists())
        throw new DirectoryNotFoundException(StoragePath + " does not exist.");
      File.WriteAllText(StoragePath, JsonConvert.SerializeObject(parameters.Value));
    }

    public override SecurityKey Get()
    {
      // A missing file, not only a missing directory, throws DirectoryNotFoundException.
      if (!Exists())
        throw new DirectoryNotFoundException(StoragePath + " does not exist.");
      return new RsaSecurityKey(JsonConvert.DeserializeObject<RSAParameters>(File.ReadAllText(StoragePath)));
    }

    /// <summary>
    /// Null throws ArgumentNullException, and any key type other than RSA or X509 throws
    /// NotImplementedException. An RsaSecurityKey yields its Parameters property as stored.
    /// </summary>
    private static RSAParameters? GetParameters(SecurityKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(RsaSecurityKeyStore.KeyFilename);
            }

            switch (key)
            {
                case RsaSecurityKey rsaKey:
                    return rsaKey.Parameters;
                case X509SecurityKey x509Key:
                    return x509Key.GetParameters();
                default:
                    throw new NotImplementedException(
                        $"No way to get {nameof(RSAParameters)} from {key.GetType()}");
            }
        }
    }
}
