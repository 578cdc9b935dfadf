using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Symenex.Licensing.Properties;
using Belrorix.Licensing.Client;

namespace Symenex.Licensing
{
    internal abstract class LicensingClient
    {
        private class ContractCompanionClient : LicensingClient
        {
            public ContractCompanionClient(string storageDirectory) : base(Resources.ContractCompanionClientId, Resources.ContractCompanionScope, storageDirectory)
            {
            }
        }

        private class DocXtoolsClient : LicensingClient
        {
            public DocXtoolsClient(string storageDirectory) : base(Resources.DocXtoolsClientId, Resources.DocXtoolsScope, storageDirectory)
            {
            }
        }

        private class DocXtoolsCompanionClient : LicensingClient
        {
            public DocXtoolsCompanionClient(string storageDirectory) : base(Resources.DocXtoolsCompanionClientId, Resources.DocXtoolsCompanionScope, storageDirectory)
            {
            }
        }

        private class NotSupportedOnServerClient : LicensingClient
        {
            public NotSupportedOnServerClient(string storageDirectory) : base(string.Empty, string.Empty, storageDirectory) { }

            public override Task<SymenexProductKeyError> LicenseIsValidAsync(string key, CancellationToken cancellationToken = default(CancellationToken)) { return Task.FromResult(SymenexProductKeyError.ProductMismatch); }
        }

        public static LicensingClient GetClientForProduct(SymenexProduct product, string storageDirectory)
        {
            switch (product)
            {
                case SymenexProduct.ContractCompanion:
                case SymenexProduct.LitigationCompanion:
                    return new ContractCompanionClient(storageDirectory);
                case SymenexProduct.DocXtoolsCompanion:
                    return new DocXtoolsCompanionClient(storageDirectory);
                case SymenexProduct.DocXtools:
                case SymenexProduct.WritingCompanion:
                    return new DocXtoolsClient(storageDirectory);
                default:
                    return new NotSupportedOnServerClient(storageDirectory);
            }
        }

        public virtual async Task<SymenexProductKeyError> LicenseIsValidAsync(string key,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var currentProtocol = ServicePointManager.SecurityProtocol;
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var isActivated = await new AlwaysValidLicenseClient(clientId, storageDirectory)
                    .IsLicenseValidAsync(key, clientScope, cancellationToken).ConfigureAwait(false);
                return isActivated.IsValid ? SymenexProductKeyError.None : SymenexProductKeyError.KeyNotFoundOnServer;
            }
            catch
            {
                return SymenexProductKeyError.PleaseContactSupportWarning;
            }
            finally
            {
                ServicePointManager.SecurityProtocol = currentProtocol;
            }
        }

        private readonly string clientId;
        private readonly string clientScope;
        private readonly string storageDirectory;

        private LicensingClient(string clientId, string clientScope, string storageDirectory)
        {
            this.clientId = clientId;
            this.clientScope = clientScope;
            this.storageDirectory = storageDirectory;
        }
    }
}
