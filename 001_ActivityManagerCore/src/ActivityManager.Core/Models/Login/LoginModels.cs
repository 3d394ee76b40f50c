/*
 * Defines the login request, the login response with its token, roles and claims, and the stored
 * login that adds device-side state to that response. Since StoredLogin extends LoginResponse, one
 * object carries both the server's answer and the local fields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using ActivityManager.Core.API.HttpClient.Model;
using AnyForms.Data.Models.V3;

namespace ActivityManager.Core.Models.Login
{
    public class LoginRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        /// <summary>
        /// Fixed to POST; the username, password and client id are sent as fields of the request.
        /// </summary>
        public string Type => "POST";
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
    }

    public class LoginClaim
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class LoginResponse : BaseResponse
    {
        public string AccessToken { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// Roles and Claims start empty, so a response without them still gives lists to loop over.
        /// </summary>
        public List<string> Roles { get; set; } = new List<string>();
        public List<LoginClaim> Claims { get; set; } = new List<LoginClaim>();
        public string ClientBaseUrl { get; set; }
        public string ClientConfigurationUrl { get; set; }
    }

    /// <summary>The login kept on the device (StoredLogin.json).</summary>
    public class StoredLogin : LoginResponse
    {
        public DateTime LoggedInDate { get; set; }
        public string CurrentClientId { get; set; }
        public string ClaimsProvider { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is never null on a new object.
        /// </summary>
        public List<string> AllowKnownClients { get; set; } = new List<string>();
        public bool FullLogout { get; set; }
        /// <summary>
        /// Reads DateTime.MinValue until set.
        /// </summary>
        public DateTime LogsSent { get; set; }
    }
}
