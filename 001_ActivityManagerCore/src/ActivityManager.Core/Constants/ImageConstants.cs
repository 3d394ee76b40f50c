namespace ActivityManager.Core.Constants
{
    /// <summary>The image files the phone head ships.</summary>
    public static class ImageConstants
    {
        public const string ClientBackgroundImage = "client_background.png";
        public const string QUAMEVIKLogo = "quamevik_logo.png";
    }
}
