/*
 * Reads an HTTP body as text and deserializes it into the requested type with Json.NET's default
 * settings.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ActivityManager.Core.InternalServices.Extensions
{
    public static class HttpContentExtensions
    {
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content)
        {
            var json = await content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
