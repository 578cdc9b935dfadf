/*
 * Saves a StoreToken as indented JSON in token.json under the storage directory and reads it back.
 */
using System;
using System.IO;
using Belrorix.Licensing.Client.Configuration;
using Newtonsoft.Json;

namespace Belrorix.Licensing.Client.Stores
{
    internal class TokenStore : Store<StoreToken>
    {
        private const string TokenFilename = "token.json";

        public TokenStore(ConfigurationInformation info)
            : base(info.StorageDirectory, TokenStore.TokenFilename) { }

        public override void Put(StoreToken token)
        {
            // Null is rejected, and the directory must already exist because it is never created.
            // An existing file is overwritten.
            if (token == null) {
              throw new ArgumentNullException(nameof (token));
            }
        if (!DirectoryExists())
        throw new DirectoryNotFoundException(StoragePath + " does not exist.");
      var json = JsonConvert.SerializeObject(token, Formatting.Indented);
            File.WriteAllText(
                this.StoragePath,
                json
            );
        }

    public override StoreToken Get()
    {
      // A missing file throws DirectoryNotFoundException. Json.NET builds the result through
      // StoreToken's constructor, so a file with an empty access token throws ArgumentException.
      if (!Exists())
        throw new DirectoryNotFoundException(StoragePath + " does not exist.");
      return JsonConvert.DeserializeObject<StoreToken>(File.ReadAllText(StoragePath));
    }
  }
}
