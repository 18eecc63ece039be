/*
 * Lists device id states; Unknown is first, so it is 0 and the default.
 */
namespace Zentevo.WindowsCE
{
    public enum DeviceIdMode
    {
        Unknown,
        Ok,
        FromFile,
        Exchanged
    }
}
