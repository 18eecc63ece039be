/*
 * Selects a registry root; implicit values make CurrentUserSoftware 0 and the default.
 */
namespace Zentevo.WindowsCE.Win32
{
    public enum RegistryHiveKey
    {
        CurrentUserSoftware,
        LocalMachineSoftware,
        CurrentUserRoot,
        LocalMachine,
        ClassesRoot
    }
}
