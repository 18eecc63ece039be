/*
 * Lists registry file kinds; implicit values 0 to 3 follow declaration order.
 */
using Zentevo.WindowsCE.IO;

namespace Zentevo.WindowsCE.Win32
{
    public enum RegistryFileType
    {
        EmbeddedVisualTools,
        RegEdit4, 
        RegEdit5,
        WindowsCE
    }
}
