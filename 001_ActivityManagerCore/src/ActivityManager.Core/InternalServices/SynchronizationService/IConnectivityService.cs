namespace ActivityManager.Core.InternalServices.SynchronizationService
{
    /// <summary>Watches the device's connectivity and pushes pending jobs when it changes.</summary>
    public interface IConnectivityService
    {
    }
}
