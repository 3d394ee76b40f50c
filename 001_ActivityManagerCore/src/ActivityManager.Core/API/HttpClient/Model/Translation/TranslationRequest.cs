/*
 * Describes a request to Url carrying an authentication header; Type is fixed, so every such
 * request is sent as GET.
 */
using System.Net.Http.Headers;
using AnyForms.Data.Models.V3;

namespace ActivityManager.Core.API.HttpClient.Model
{
	public class TranslationRequest : IHTTPRequest
	{
		public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }

		public string Type => "GET";

		public string Url { get; set; }
	}
}
