namespace BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper
{
    /// <summary>
    /// One installed product as kept in the registry (one subkey per product id), with the
    /// update found for it: the new version, where to fetch the installer and where it is saved.
    /// </summary>
    public class ProductInfo
    {
        public string ProdID { get; set; }
        public string ProdName { get; set; }
        public string Version { get; set; }
        public string ApplicationBit { get; set; }
        public string ApplicationTokenPath { get; set; }
        public bool CheckForUpdate { get; set; }
        public bool IsNetworkUpdate { get; set; }
        public string DownLoadUrl { get; set; }
        public string DownLoadpath { get; set; }
    }
}
