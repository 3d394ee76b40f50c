/*
 * Adds translation data, kept as unparsed JSON text, to the base result fields.
 */
namespace ActivityManager.Core.API.HttpClient.Model
{
	public class TranslationResponse : BaseResponse
	{
		public string TranslationJson { get; set; }
	}
}
