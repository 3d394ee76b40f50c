/*
 * Shared HTTP result holding a success flag, error text and status code, which response types such
 * as TranslationResponse extend.
 */
using System.Net;
using AnyForms.Data.Models.V3;

namespace ActivityManager.Core.API.HttpClient.Model
{
	public class BaseResponse : IHTTPResponse
	{
		public bool Success { get; set; }

		public string ErrorMessage { get; set; }

		public HttpStatusCode StatusCode { get; set; }
	}
}
