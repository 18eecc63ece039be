/*
 * Chooses read or write access; Read is 0 and thus the default.
 */
namespace Zentevo.WindowsCE.Win32
{
    public enum RegistryMode
    {
        Read = 0,
        Write = 1
    }
}
