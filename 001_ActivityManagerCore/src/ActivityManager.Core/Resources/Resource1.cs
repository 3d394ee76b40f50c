using System.IO;

namespace ActivityManager.Core.Resources
{
    /// <summary>The sample images that mock attachments are made of (AM: a small image, Bridge: an HD one).</summary>
    public static class Resource1
    {
        public static byte[] AM => Read("AM.png");

        public static byte[] Bridge => Read("Bridge.png");

        static byte[] Read(string name)
        {
            using (var stream = typeof(Resource1).Assembly.GetManifestResourceStream($"ActivityManager.Core.Resources.{name}"))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
