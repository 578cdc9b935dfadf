using System;
using System.Collections.Generic;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;
using Microsoft.Win32;

namespace BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper
{
    /// <summary>
    /// Reads and writes the installed products kept under the Regpath64 and Regpath32 keys of the
    /// current user: one subkey per product id holding Name, Version, ApplicationBit, AppTokenPath,
    /// NetworkFile and the CheckforUpdate option.
    /// </summary>
    public static class VCMWrapperCommon
    {
        /// <summary>
        /// Built again on each access, with the 64-bit path first. An empty configured path is
        /// skipped by the callers.
        /// </summary>
        private static string[] RegistryPaths
        {
            get { return new[] { CommonFunction.GetConfigValue(UtilitiesConstant.REGISTRYAPPPATH64), CommonFunction.GetConfigValue(UtilitiesConstant.REGISTRYAPPPATH32) }; }
        }

        public static List<ProductInfo> GetProductDetails()
        {
            List<ProductInfo> products = new List<ProductInfo>();
            // Both paths are read, so a product id present under both keys yields two entries.
            foreach (string regPath in RegistryPaths)
            {
                using (RegistryKey appsKey = string.IsNullOrEmpty(regPath) ? null : Registry.CurrentUser.OpenSubKey(regPath))
                {
                    if (appsKey == null) continue;
                    foreach (string prodId in appsKey.GetSubKeyNames())
                    {
                        using (RegistryKey appKey = appsKey.OpenSubKey(prodId))
                        {
                            // Convert.ToString turns a missing value into an empty string. An
                            // absent NetworkFile therefore means the product is not a network
                            // update.
                            string networkFile = Convert.ToString(appKey.GetValue(UtilitiesConstant.NETWORKFILE));
                            products.Add(new ProductInfo
                            {
                                ProdID = prodId,
                                ProdName = Convert.ToString(appKey.GetValue(UtilitiesConstant.APPNAME)),
                                Version = Convert.ToString(appKey.GetValue(UtilitiesConstant.APPVERSION)),
                                ApplicationBit = Convert.ToString(appKey.GetValue(UtilitiesConstant.APPLICATIONBIT)),
                                ApplicationTokenPath = Convert.ToString(appKey.GetValue(UtilitiesConstant.APPTOKENPATH)),
                                // A product is checked unless its option says "false".
                                CheckForUpdate = !UtilitiesConstant.isfalse.Equals(Convert.ToString(appKey.GetValue(UtilitiesConstant.ISCHECKFORUPDATE)), StringComparison.OrdinalIgnoreCase),
                                IsNetworkUpdate = !string.IsNullOrEmpty(networkFile),
                                DownLoadpath = networkFile
                            });
                        }
                    }
                }
            }
            return products;
        }

        /// <summary>
        /// Stores each product's CheckForUpdate option back in its registry subkey.
        /// </summary>
        public static void UpdateRegistry(List<ProductInfo> products)
        {
            // Opens the keys for writing. Every path is visited, so a product stored under both
            // keys is updated in both.
            foreach (string regPath in RegistryPaths)
            {
                using (RegistryKey appsKey = string.IsNullOrEmpty(regPath) ? null : Registry.CurrentUser.OpenSubKey(regPath, true))
                {
                    if (appsKey == null) continue;
                    foreach (ProductInfo product in products)
                    {
                        // Only existing subkeys are written. A product without a subkey under this
                        // path is skipped, and no subkey is ever created.
                        using (RegistryKey appKey = appsKey.OpenSubKey(product.ProdID, true))
                        {
                            // Stored as the isTrue or isfalse text, which GetProductDetails reads
                            // back without regard to case.
                            appKey?.SetValue(UtilitiesConstant.ISCHECKFORUPDATE, product.CheckForUpdate ? UtilitiesConstant.isTrue : UtilitiesConstant.isfalse);
                        }
                    }
                }
            }
        }
    }
}
