using System;
using System.Threading.Tasks;

namespace Symenex.Licensing
{
    /// <summary>
    /// The Key Validator for our online use.
    /// Given a key, this class reports if the key is valid.
    /// </summary>
    public class OnlineSymenexProductKey : SymenexProductKey
    {
        private readonly string _storageDirectory;

        private OnlineSymenexProductKey(string key, string storageDirectory) : base(key)
        {
            _storageDirectory = storageDirectory;
        }

        protected override async Task<SymenexProductKeyError> CheckLicenseServerAsync(string key, SymenexProduct myProduct)
        {
            if (string.IsNullOrEmpty(_storageDirectory)) return SymenexProductKeyError.None; // passes

            return await LicensingClient.GetClientForProduct(myProduct, _storageDirectory).LicenseIsValidAsync(key);
        }
        
        public static async Task<bool> IsValidKeyAsync(string key, SymenexProduct product, string storageDirectory)
        {
            var productKey = new OnlineSymenexProductKey(key, storageDirectory);
            SymenexProductKeyError errorHolder = await productKey.CheckValidityAsync(key, product);

            // no optimization avaialble b/c some errors are strings but we still need to stop processing

            if (errorHolder != SymenexProductKeyError.None && IsThisOnlyAWarning(errorHolder) == false)
                return IsThisOnlyAWarning(errorHolder);

            if (productKey.IsInstallOnly)
                errorHolder = SymenexProductKeyError.InstallOnly;

            return IsThisOnlyAWarning(errorHolder);
        }

        public static bool IsValidKey(string key, SymenexProduct product, string storageDirectory) { return IsValidKeyAsync(key, product, storageDirectory).Result; }

    }
}
