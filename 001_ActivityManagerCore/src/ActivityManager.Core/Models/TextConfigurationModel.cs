namespace ActivityManager.Core.Models
{
    /// <summary>A text setting of the client's configuration.</summary>
    public class TextConfigurationModel
    {
    }
}
