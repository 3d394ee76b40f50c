/*
 * Defines the HTTP request types, each giving IHTTPRequest a method, an address and an auth header
 * plus its own body fields. Each Type is fixed per class: the clients list, plain get and version
 * requests use GET, while the user, job, push and post requests use POST. Two classes extend
 * others: UserClientCultureRequest adds a culture code to UserClientRequest, and JobIdsRequest
 * adds job ids and an attachments flag to JobRequest.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using ActivityManager.Core.InternalServices.Helpers;
using AnyForms.Data.Models.V3;

namespace ActivityManager.Core.Models.Http
{
    /// <summary>The clients list; its address is the app setting "ClientsUrl".</summary>
    public class AllClientsRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "GET";
        /// <summary>
        /// ApplicationSettings.ClientsUrl is read when each request is created, and setting Url
        /// afterwards overrides it.
        /// </summary>
        public string Url { get; set; } = ApplicationSettings.ClientsUrl;
    }

    public class GetRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "GET";
        public string Url { get; set; }
    }

    public class UserClientRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "POST";
        public string Url { get; set; }
        public string ClientName { get; set; }
        public string Username { get; set; }
        public string UserId { get; set; }
    }

    public class UserClientCultureRequest : UserClientRequest
    {
        public string CultureCode { get; set; }
    }

    public class JobRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "POST";
        public string Url { get; set; }
        public string ClientName { get; set; }
        public string Username { get; set; }
    }

    public class JobIdsRequest : JobRequest
    {
        public List<int> JobIds { get; set; }
        public bool IncludeAttachments { get; set; }
    }

    public class PushJobRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "POST";
        public string Url { get; set; }
        public string JobId { get; set; }
        /// <summary>
        /// Carries the whole job model as the body, so every field of JobModel goes with the push.
        /// </summary>
        public Job.JobModel Data { get; set; }
        public Guid ActivityId { get; set; }
        /// <summary>
        /// Marks a save of an unfinished job, matching JobModel.PartialSave.
        /// </summary>
        public bool PartialSave { get; set; }
    }

    public class PostRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "POST";
        public string Url { get; set; }
        public string Username { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Holds the body as a string that has already been serialised.
        /// </summary>
        public string Json { get; set; }
    }

    public class VersionControlRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "GET";
        public string Url { get; set; }
    }
}
