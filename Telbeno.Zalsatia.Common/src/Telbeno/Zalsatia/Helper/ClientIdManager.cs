using System.IO;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The client (billing) ID state of the signed-in user. The chosen ID is kept in
    /// ClientId.xml in the user folder (read back by CommonFunctions.RetrieveClientIdInfo).
    /// </summary>
    public static class ClientIdManager
    {
        private static bool isMandatory;
        private static bool validationFlag;
        private static string validationUrl = string.Empty;
        private static string descPermId = string.Empty;
        private static ClientIdState state = ClientIdState.Default;

        public static void SetIsMandatoryClientId(bool mandatory) { isMandatory = mandatory; }

        public static void SetClientValidationFlag(bool flag, string clientIdProdUrl)
        {
            validationFlag = flag;
            validationUrl = clientIdProdUrl ?? string.Empty;
        }

        public static void SetDescPermId(string permId) { descPermId = permId ?? string.Empty; }

        public static void SetState(ClientIdState newState) { state = newState; }

        /// <summary>Keeps the chosen client ID (empty clears it).</summary>
        public static void SetClientIdValue(string clientId)
        {
            string folder = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath;
            Directory.CreateDirectory(folder);
            new XElement("ClientIdInfo",
                new XElement("ClientId", clientId ?? string.Empty),
                new XElement("DescPermId", descPermId),
                new XElement("State", state)).Save(folder + "ClientId.xml");
        }

        public static string RetrieveClientIdValue() { return CommonFunctions.RetrieveClientIdInfo(); }

        /// <summary>The validation flag ("True"/"False") and the client ID validation URL.</summary>
        public static string[] RetrieveClientValidationFlag() { return new[] { validationFlag.ToString(), validationUrl }; }

        /// <summary>The firm's fixed client ID (config "DefaultClientID"), or an empty string.</summary>
        public static string RetrieveOverrideClientId()
        {
            return TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("DefaultClientID");
        }

        /// <summary>The client ID button shows when the firm validates client IDs or makes one mandatory.</summary>
        public static bool RetrieveClientIdDisplayFlag() { return validationFlag || isMandatory; }
    }
}
