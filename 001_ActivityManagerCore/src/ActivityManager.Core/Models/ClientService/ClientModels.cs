/*
 * Defines the GET request that fetches a client's configuration and the configuration it returns.
 * The request adds Brand and Environment to the address and header that IHTTPRequest asks for. The
 * configuration groups login and logout addresses, languages, timeouts, attachment file types,
 * task window months, images, colour and font settings, and profile fields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using ActivityManager.Core.API.HttpClient.Model;
using ActivityManager.Core.Models.DynamicFields;
using ActivityManager.Core.Models.Translation;


namespace ActivityManager.Core.Models.ClientService
{
    public class ClientConfigurationRequest : AnyForms.Data.Models.V3.IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        /// <summary>
        /// Fixed to GET; callers set only the address, header, brand and environment.
        /// </summary>
        public string Type => "GET";
        public string Url { get; set; }
        public string Brand { get; set; }
        public string Environment { get; set; }
    }

    /// <summary>A client's configuration (file "ClientConfig").</summary>
    public class ClientConfiguration : BaseResponse
    {
        public string ClientId { get; set; }
        public bool IsWebView { get; set; }
        public bool AccordionDefaultOpen { get; set; }
        public string ExternalLoginUrl { get; set; }
        public string ExternalLogoutUrl { get; set; }
        public string LanguageSelected { get; set; }
        public List<LanguageModel> Languages { get; set; }
        public bool AutoLogoutEnabled { get; set; }
        public TimeSpan LoginTimeSpan { get; set; }
        public bool AttachmentBackgroundThread { get; set; }
        public List<Attachments.AttachmentFileTypeModel> AttachmentFileTypes { get; set; }
        /// <summary>
        /// Keeps 120 when the payload leaves the field out, because the initializer runs before any
        /// values are assigned.
        /// </summary>
        public int HttpTimeout { get; set; } = 120;
        /// <summary>
        /// Default to 0 when absent, since no initializer is given.
        /// </summary>
        public int TaskDisplayPreviousMonths { get; set; }
        public int TaskDisplayFutureMonths { get; set; }
        /// <summary>
        /// Images are held as raw bytes; both stay null when absent.
        /// </summary>
        public byte[] CustomerLogo { get; set; }
        public byte[] LoginBackgroundImage { get; set; }
        /// <summary>
        /// Colours are kept as strings, and the format they must follow is not set here.
        /// </summary>
        public string PrimaryColor { get; set; }
        public string SecondaryColor { get; set; }
        public string ButtonBackgroundColor { get; set; }
        public string ButtonTextColor { get; set; }
        public double ButtonFontSize { get; set; }
        public string LabelTextColor { get; set; }
        public string TextBoxTextColor { get; set; }
        public string FontFamily { get; set; }
        public string CompleteColor { get; set; }
        public string IncompleteColor { get; set; }
        public string NotStartedColor { get; set; }
        public List<DynamicFieldModel> ProfileData { get; set; }
    }
}
