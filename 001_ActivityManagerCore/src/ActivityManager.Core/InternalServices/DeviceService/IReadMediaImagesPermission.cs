/*
 * Checks and requests read access to media images, each call returning a Xamarin.Essentials
 * PermissionStatus.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ActivityManager.Core.InternalServices.DeviceService
{
    public interface IReadMediaImagesPermission
    {
        Task<PermissionStatus> CheckStatusAsync();
        Task<PermissionStatus> RequestAsync();
    }
}
