using System;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Telbeno.Zalsatia.ClientProxy.Helpers;

namespace Telbeno.Zalsatia.ClientProxy
{
    /// <summary>
    /// Client of the authentication service: session tokens, entitlement, client ids and the
    /// user preferences kept on the server.
    /// </summary>
    public class AuthenticationServiceClient
    {
        private const string Path = "/AuthenticationService/";

        /// <summary>Session token, application token and user id for the sign-in cookies.</summary>
        public string[] RetrieveSessionToken(string rememberMeCookie, string lna2Cookie)
        {
            // The version sent is this proxy assembly's version.
            var request = new TokenRequest { RMToken = rememberMeCookie, Lna2Token = lna2Cookie, ClientUsed = "VSTO Client", ZalsatiaVersion = typeof(AuthenticationServiceClient).Assembly.GetName().Version.ToString() };
            // A null reply becomes an empty response, so the array always has three elements,
            // which are null when nothing came back.
            var response = ServiceCaller.Call<TokenResponseData>(Path + "RetrieveSessionToken", typeof(TokenRequest), request) ?? new TokenResponseData();
            // Callers read by position: [0] session token, [1] application token, [2] user id.
            return new[] { response.SessionToken, response.AppToken, response.UserId };
        }

        public UserEntitlement RetrieveEntitlement()
        {
            return ServiceCaller.Call<UserEntitlement>(Path + "RetrieveEntitlement", null, null);
        }

        public WamClientResponse RetrieveClientId()
        {
            return ServiceCaller.Call<WamClientResponse>(Path + "RetrieveClientId", null, null);
        }

        public ClientIdResponse ValidateBillbackString(string clientId)
        {
            return ServiceCaller.Call<ClientIdResponse>(Path + "ValidateBillbackString", typeof(ClientIdRequest), new ClientIdRequest { ClientId = clientId, ClientUsed = "VSTO Client" });
        }

        /// <summary>
        /// Each read of this property makes a service call.
        /// </summary>
        public ClientIdResponse GetUserClientId
        {
            get { return ServiceCaller.Call<ClientIdResponse>(Path + "GetUserClientId", null, null); }
        }

        /// <summary>True when the service accepts the saved session tokens.</summary>
        public bool ValidateRequest()
        {
            bool valid;
            // A reply that does not parse as a boolean, including null, counts as not valid.
            return bool.TryParse(ServiceCaller.Call(Path + "ValidateRequest", null, null), out valid) && valid;
        }

        public UserPreferenceDataResponse GetUserPreferenceFromDb(string customerId)
        {
            var request = new UserPreferenceDataRequest { CustomerID = customerId, ClientUsed = "VSTO Client" };
            return ServiceCaller.Call<UserPreferenceDataResponse>(Path + "GetUserPreference", typeof(UserPreferenceDataRequest), request);
        }

        public void SaveUserPreferenceToDb(string userPreference)
        {
            ServiceCaller.Call(Path + "SaveUserPreference", typeof(UserPreferenceData), new UserPreferenceData { UserPreferenceXml = userPreference, ClientUsed = "VSTO Client" });
        }

        /// <summary>Records that the user saw this version's preferences, which clears ShowBanner.</summary>
        public void SaveUserPreferenceVersionToDb()
        {
            ServiceCaller.Call(Path + "SaveUserPreferenceVersion", typeof(UserPreferenceDataRequest), new UserPreferenceDataRequest { ClientUsed = "VSTO Client" });
        }
    }
}
