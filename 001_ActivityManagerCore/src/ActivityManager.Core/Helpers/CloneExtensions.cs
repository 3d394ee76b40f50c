/*
 * Deep-copies an object by writing it to JSON and reading it back.
 */
using Newtonsoft.Json;

namespace ActivityManager.Core.Helpers
{
    public static class CloneExtensions
    {
        /// <summary>
        /// Auto type names keep the runtime types of polymorphic members; looping references are
        /// skipped, not copied.
        /// </summary>
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>A deep copy, made through JSON.</summary>
        public static T Clone<T>(this T source) =>
            JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source, Settings), Settings);
    }
}
