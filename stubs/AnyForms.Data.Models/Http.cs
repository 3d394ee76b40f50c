// Stand-in for AnyForms.Data.Models.V3, the maker's shared data-contract library: the request and
// response contracts every HTTP call uses.
using System.Net;
using System.Net.Http.Headers;

namespace AnyForms.Data.Models.V3
{
    public interface IHTTPRequest
    {
        AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        string Type { get; }
        string Url { get; set; }
    }

    public interface IHTTPResponse
    {
        bool Success { get; set; }
        string ErrorMessage { get; set; }
        HttpStatusCode StatusCode { get; set; }
    }
}

namespace AnyForms.Data.Models.V3
{
    public interface IHTTPAttachmentRequest : IHTTPRequest
    {
        AttachmentModel Attachment { get; set; }
        string FilePath { get; }
    }

    public class RegisterRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "POST";
        public string Url { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public bool HasAgreedToTerms { get; set; }
    }
}
