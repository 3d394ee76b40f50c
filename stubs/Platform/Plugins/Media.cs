// Stand-in for Plugin.Media: the camera and gallery give a blank placeholder image file.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public enum CameraDevice { Rear, Front }

    public enum MediaPickerModalPresentationStyle { FullScreen, OverFullScreen }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public int CustomPhotoSize { get; set; } = 100;
        public bool SaveToAlbum { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public Stream GetStreamWithImageRotatedForExternalStorage() => GetStream();
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PlaceholderMedia();
    }

    class PlaceholderMedia : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        /// <summary>
        /// Always true, whatever the device.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
        /// <summary>
        /// The options are ignored and a file always comes back, while the plugin resizes and
        /// compresses by them and gives null when the user cancels.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(new MediaFile(Placeholder.NewImageFile()));
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(new MediaFile(Placeholder.NewImageFile()));
    }
}
