/*
 * Lets callers build a device info list through interchangeable header, value and footer steps.
 */
namespace Zentevo.DeviceInfo.WindowsMobile.Shared
{
    public interface IDeviceInfoListStrategy
    {
        #region Methods (3) 

        void AddFooter();
        void AddHeader(string text);
        void AddValue(string text);

        #endregion Methods 
    }
}
