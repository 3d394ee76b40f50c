// Stand-in for Xamarin.Forms' small value types and attributes used by the app's models and markup.
using System;

namespace Xamarin.Forms
{
    [Flags]
    public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

    public class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromStream(Func<System.IO.Stream> stream) => new StreamImageSource { Stream = stream };
        /// <summary>
        /// Every string becomes a file source here, while Xamarin.Forms turns an absolute non-file
        /// URI into a UriImageSource.
        /// </summary>
        public static implicit operator ImageSource(string file) => FromFile(file);
    }

    public class StreamImageSource : ImageSource
    {
        public Func<System.IO.Stream> Stream { get; set; }
    }

    public class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }
}
