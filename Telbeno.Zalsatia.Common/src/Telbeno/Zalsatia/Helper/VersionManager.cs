using System;
using System.Windows.Forms;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>Whether the version service still accepts this add-in version.</summary>
    public enum VersionStatus
    {
        Accepted,
        Rejected
    }

    /// <summary>The version service's last answer about this add-in version.</summary>
    public class VersionManager
    {
        private static readonly VersionManager current = new VersionManager();

        public static VersionManager Current
        {
            get { return current; }
        }

        public VersionStatus CurrentStatus { get; private set; }

        public VcmResponse LastResponse { get; private set; }

        /// <summary>Takes the version service's answer: a "Rejected" status blocks the add-in.</summary>
        public void Update(VcmResponse response)
        {
            LastResponse = response;
            CurrentStatus = response != null && string.Equals(response.Status, VersionStatus.Rejected.ToString(), StringComparison.OrdinalIgnoreCase)
                ? VersionStatus.Rejected
                : VersionStatus.Accepted;
        }

        /// <summary>Tells the user this version is no longer supported and where the new one is.</summary>
        public void DisplayVersionDialog()
        {
            string message = CommonFunctions.GetFromResource("VersionRejectedMessage");
            if (string.IsNullOrEmpty(message))
            {
                message = "This version is no longer supported. Please install the latest version.";
            }
            if (LastResponse != null && !string.IsNullOrEmpty(LastResponse.InstallURL))
            {
                message += Environment.NewLine + LastResponse.InstallURL;
            }
            MessageBox.Show(message, TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
