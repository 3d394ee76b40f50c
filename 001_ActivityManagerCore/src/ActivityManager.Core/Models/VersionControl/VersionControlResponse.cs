/*
 * A version-control response that adds nothing to BaseResponse's members.
 */
using ActivityManager.Core.API.HttpClient.Model;

namespace ActivityManager.Core.Models.VersionControl
{
    public class VersionControlResponse : BaseResponse
    {
    }
}
