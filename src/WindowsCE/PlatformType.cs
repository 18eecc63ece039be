namespace Zentevo.WindowsCE
{
    /// <summary>
    /// Values are explicit, so stored or compared numbers stay fixed if members are reordered. Zero
    /// is Unknown, the default for an unset field.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// The platform is not supported or unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Microsoft Windows CE.
        /// </summary>
        WindowsCENet = 1,
        /// <summary>
        /// Microsoft Pocket PC.
        /// </summary>
        PocketPC = 2,
        /// <summary>
        /// Microsoft Smartphone.
        /// </summary>
        SmartPhone = 3,
        /// <summary>
        /// Microsoft Windows Phone.
        /// </summary>
        WindowsPhone = 4
    }
}
