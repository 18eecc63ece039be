/*
 * Identifies an operating system release with explicit values 0 to 19, so adding members cannot
 * shift existing numbers.
 */
namespace Zentevo.WindowsCE
{
    public enum OperatingSystemName
    {
        /// <summary>
        /// Zero, so an unset field or default(OperatingSystemName) reads as Unknown.
        /// </summary>
        Unknown = 0,
        MicrosoftWindowsCE10 = 1,
        MicrosoftWindowsCE20 = 2,
        MicrosoftWindowsCE21 = 3,
        MicrosoftWindowsCE211 = 4,
        MicrosoftWindowsCE212 = 5,
        MicrosoftPocketPC = 6,
        WindowsCE40OrWindowsCEDotNet = 7,
        WindowsCE41 = 8,
        WindowsMobile2003OrWindowsCE42 = 9,
        WindowsMobile2003SE = 10,
        WindowsCE50 = 11,
        MicrosoftWindowsMobile5 = 12,
        MicrosoftWindowsMobile6 = 13,
        WindowsPhone7 = 14,
        WindowsPhone75 = 15,
        PostWindowsPhone75 = 16,
        WindowsPhone75Refresh = 17,
        WindowsPhone78 = 18,
        WindowsPhone8 = 19
    }
}
