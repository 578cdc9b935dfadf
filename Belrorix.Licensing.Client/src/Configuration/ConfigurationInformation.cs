/*
 * Immutable pair of settings: the key and token stores build their file paths from
 * StorageDirectory, and the JWT and server validators read Authority. The constructor takes the
 * directory first and the authority second.
 */
namespace Belrorix.Licensing.Client.Configuration
{
    internal class ConfigurationInformation
    {
        public string Authority { get; }

        public string StorageDirectory { get; }

        public ConfigurationInformation(string storageDirectory, string authority)
        {
            this.Authority        = authority;
            this.StorageDirectory = storageDirectory;
        }
    }
}
