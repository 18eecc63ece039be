/*
 * Declares the P/Invoke entry points this assembly calls in the Windows CE system library coredll
 * and in the companion native library zentevo4cf.dll, together with the constants, flag enums and
 * header class passed through them. In the shown code, TextClipboard uses the clipboard calls and
 * LocalFree, Registry's nested key class uses the registry calls, and HResult uses
 * ZentevoDisplayLastError. Only KernelIoControl and GetDeviceCaps are declared with SetLastError,
 * so Marshal.GetLastWin32Error (HResult.LastError) reports a meaningful code only right after one
 * of those two. GDI and memory handles are IntPtr, but registry keys and several window handles
 * travel as plain uint or int, so callers cast between the two forms.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zentevo.WindowsCE.Runtime
{
    internal class NativeMethods
    {
        /// <summary>
        /// These three constants exist only to build the KernelIoControlCode values below.
        /// </summary>
        private const int MethodBuffered = 0;
        private const int FileAnyAccess = 0;
        private const int FileDeviceHal = 257;

        /// <summary>
        /// Returns the attribute bits, or -1 (all bits set) when the attributes of the path can't
        /// be read.
        /// </summary>
        [DllImport("coredll", CharSet = CharSet.Unicode)]
        internal static extern int GetFileAttributes(string fileName);

        [DllImport("coredll")]
        internal static extern bool SystemParametersInfo(int action, int size, byte[] buffer, int mode);

        [DllImport("coredll")]
        internal static extern int GetSystemMetrics(int index);

        /// <summary>
        /// The StringBuilder's capacity is the buffer the native side writes into, so callers must
        /// size it before the call.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SHGetSpecialFolderPath", CharSet = CharSet.Unicode)]
        internal static extern int ShellGetSpecialFolderPath(IntPtr ownerWindowHandle, StringBuilder path, int folder, int create);

        /// <summary>
        /// The caller passes the native file-info record as a raw byte array and states its length,
        /// so managed code decodes the icon handle and other fields from the bytes itself.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Unicode)]
        internal static extern uint ShellGetFileInfo(
            string path,
            uint fileAttributes,
            byte[] shellFileInfo,
            uint shellFileInfoSize,
            ShellGetFileInfoFlags flags);

        /// <summary>
        /// LocalFree below releases memory from this call and is also the call TextClipboard uses
        /// on a handle the clipboard refused.
        /// </summary>
        [DllImport("coredll.dll")]
        internal static extern IntPtr LocalAlloc(LocalAllocFlags flags, uint bytes);

        [DllImport("coredll.dll")]
        internal static extern IntPtr LocalFree(IntPtr handleToMemory);

        /// <summary>
        /// SetLastError is set, so a false return can be explained through
        /// Marshal.GetLastWin32Error, for example the InsufficientBuffer value in Win32Error when
        /// the output array is too small.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern bool KernelIoControl(
            KernelIoControlCode controlCode,
            IntPtr bufferPointer,
            int bufferSize,
            byte[] bufferOutput,
            int bufferOutputSize,
            ref int bytesReturned);

        //// HRESULT ZentevoDisplayLastError(DWORD, LPCTSTR lpCaption, DWORD, BOOL);
        [DllImport("zentevo4cf.dll", CharSet = CharSet.Unicode)]
        internal static extern int ZentevoDisplayLastError(int hresult, string caption, int type, bool errorCode);

        //// DWORD ZentevoCopyStringToClipboard(DWORD OwnerWindow, LPCTSTR Text);
        [DllImport("zentevo4cf.dll", CharSet = CharSet.Unicode)]
        internal static extern int ZentevoCopyStringToClipboard(int owner, string text);

        //// BOOL ZentevoIsStringOnClipboard(DWORD OwnerWindow);
        [DllImport("zentevo4cf.dll")]
        internal static extern int ZentevoIsStringOnClipboard(int owner);

        //// DWORD ZentevoGetStringFromClipboard(DWORD OwnerWindow);
        [DllImport("zentevo4cf.dll")]
        internal static extern int ZentevoGetStringFromClipboard(int owner);

        //// HRESULT OpenFileItem(LPCWSTR);
        [DllImport("zentevo4cf.dll", CharSet = CharSet.Unicode)]
        internal static extern int OpenFileItem(string fileName);

        //// HRESULT OpenApplication(LPCWSTR, LPCWSTR);
        [DllImport("zentevo4cf.dll", CharSet = CharSet.Unicode)]
        internal static extern int OpenApplication(string applicationExecutable, string applicationParameter);

        //// HRESULT ZentevoFindWindow(LPCTSTR windowName, BOOL mode);
        [DllImport("zentevo4cf.dll", CharSet = CharSet.Unicode)]
        internal static extern int ZentevoFindWindow(string windowName, int mode);

        //// HRESULT ZentevoSetForegroundWindow(HWND windowHandle); 
        [DllImport("zentevo4cf.dll")]
        internal static extern int ZentevoSetForegroundWindow(int windowHandle);

        //// HANDLE LoadIndicatorIconCCrryyppttoo(BOOL large);
        [DllImport("zentevo4cf.dll")]
        internal static extern IntPtr LoadIndicatorIconCCrryyppttoo(bool large);

        //// HANDLE LoadIndicatorIconStorageCard(BOOL large);
        [DllImport("zentevo4cf.dll")]
        internal static extern IntPtr LoadIndicatorIconStorageCard(bool large);

        //// HANDLE LoadIndicatorIconShortcut(BOOL large);
        [DllImport("zentevo4cf.dll")]
        internal static extern IntPtr LoadIndicatorIconShortcut(bool large);

        //// HANDLE LoadStandardIconEmpty(BOOL large);
        [DllImport("zentevo4cf.dll")]
        internal static extern IntPtr LoadStandardIconEmpty(bool large);

        //// HANDLE LoadStandardIconFolder(BOOL large);
        [DllImport("zentevo4cf.dll")]
        internal static extern IntPtr LoadStandardIconFolder(bool large);

        //// HANDLE LoadStandardIconRAM(BOOL large);
        [DllImport("zentevo4cf.dll", EntryPoint = "LoadStandardIconRAM")]
        internal static extern IntPtr LoadStandardIconRam(bool large);

        //// HANDLE LoadStandardIconUnknown(BOOL large);
        [DllImport("zentevo4cf.dll")]
        internal static extern IntPtr LoadStandardIconUnknown(bool large);

        /// <summary>
        /// Registry handles are passed as uint and returned through a ref int, so Registry casts
        /// the stored int back to uint on every later call.
        /// </summary>
        [DllImport("coredll", EntryPoint = "RegOpenKeyExW", CharSet = CharSet.Unicode)]
        internal static extern int RegOpenKeyEx(uint key, string subKeyName, int options, int samDesired, ref int result);

        /// <summary>
        /// The key name is a char array rather than a string, and the caller supplies its
        /// terminating nulls itself.
        /// </summary>
        [DllImport("coredll", EntryPoint = "RegCreateKeyExW", CharSet = CharSet.Unicode)]
        internal static extern int RegCreateKeyEx(
            uint key,
            char[] subKeyName,
            int reserved,
            string className,
            int options,
            int samDesired,
            ref int securityAttributes,
            ref int result,
            ref int disposition);

        /// <summary>
        /// Called with a null data array, this fills in the type and the needed size; Registry's
        /// GetValue calls it once that way and once more with a buffer of that size.
        /// </summary>
        [DllImport("coredll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode)]
        internal static extern int RegQueryValueEx(uint key, string valueName, int reserved, ref RegistryValueType type, byte[] data, ref int dataSize);

        [DllImport("coredll", EntryPoint = "RegSetValueExW", CharSet = CharSet.Unicode)]
        internal static extern int RegSetValueEx(uint key, string valueName, int reserved, RegistryValueType type, byte[] data, int dataSize);

        [DllImport("coredll")]
        internal static extern int RegCloseKey(uint key);

        [DllImport("coredll")]
        internal static extern bool DrawIconEx(IntPtr hdc,
            int xLeft,
            int yTop,
            IntPtr hIcon,
            int cxWidth,
            int cyWidth,
            uint istepIfAniCur,
            int hbrFlickerFreeDraw,
            DrawIconFlags drawFlags);

        /// <summary>
        /// ppvBits receives the address of the section's pixel memory, which stays valid only as
        /// long as the returned bitmap handle.
        /// </summary>
        [DllImport("coredll", EntryPoint = "CreateDIBSection")]
        internal static extern IntPtr CreateDibSection(IntPtr hdc, BitmapInfoHeader pbmi, PaletteUsage paletteUsage, out IntPtr ppvBits, IntPtr hSection, uint dwOffset);

        /// <summary>
        /// Each palette entry occupies one int, so the array needs at least entryCount elements.
        /// </summary>
        [DllImport("coredll")]
        internal static extern uint GetPaletteEntries(IntPtr paletteHandle, uint startIndex, uint entryCount, int[] paletteEntries);

        /// <summary>
        /// A device context from CreateCompatibleDeviceContext is released with
        /// DeleteDeviceContext, whereas one from GetDeviceContext is released with
        /// ReleaseDeviceContext; the two pairs must not be mixed.
        /// </summary>
        [DllImport("coredll", EntryPoint = "CreateCompatibleDC")]
        internal static extern IntPtr CreateCompatibleDeviceContext(IntPtr deviceContextHandle);

        [DllImport("coredll", EntryPoint = "GetDC")]
        internal static extern IntPtr GetDeviceContext(IntPtr windowHandle);

        [DllImport("coredll", EntryPoint = "DeleteDC")]
        internal static extern bool DeleteDeviceContext(IntPtr deviceContextHandle);

        [DllImport("coredll", EntryPoint = "ReleaseDC")]
        internal static extern bool ReleaseDeviceContext(IntPtr windowHandle, IntPtr deviceContextHandle);

        [DllImport("coredll")]
        internal static extern IntPtr GetStockObject(StockObject stockObject);

        /// <summary>
        /// Returns the object that was previously selected, which has to be selected back before
        /// the device context is deleted.
        /// </summary>
        [DllImport("coredll")]
        internal static extern IntPtr SelectObject(IntPtr deviceContextHandle, IntPtr hGdiObject);

        [DllImport("coredll")]
        internal static extern bool DeleteObject(IntPtr hGdiObject);

        /// <summary>
        /// SetLastError is set here too, so a zero result can be examined through
        /// HResult.LastError.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int GetDeviceCaps(IntPtr deviceContextHandle, DeviceCaps deviceCaps);

        [DllImport("coredll")]
        internal static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("coredll")]
        internal static extern bool CloseClipboard();

        [DllImport("coredll")]
        internal static extern bool EmptyClipboard();

        [DllImport("coredll")]
        internal static extern bool IsClipboardFormatAvailable(int uFormat);

        [DllImport("coredll")]
        internal static extern IntPtr GetClipboardData(int uFormat);

        /// <summary>
        /// On success the clipboard takes ownership of the memory handle; TextClipboard.Put frees
        /// it only when this call returns zero.
        /// </summary>
        [DllImport("coredll")]
        internal static extern IntPtr SetClipboardData(int uFormat, IntPtr hMem);

        /// <summary>
        /// Fixed is zero, so combining it with other flags changes nothing; Pointer is an alias of
        /// ZeroInit with the same value, 0x40.
        /// </summary>
        [Flags]
        internal enum LocalAllocFlags : uint
        {
            Fixed = 0x0000,
            ZeroInit = 0x0040,
            Pointer = ZeroInit,
        }

        internal enum Win32Error
        {
            NotSupported = 50,
            InsufficientBuffer = 122,
        }

        internal enum KernelIoControlCode
        {
            /// <summary>
            /// With the constants above this evaluates to (257 &lt;&lt; 16) | (21 &lt;&lt; 2) =
            /// 16842752 + 84 = 0x01010054.
            /// </summary>
            HalGetDeviceId = (FileDeviceHal << 16) | (FileAnyAccess << 14) | (21 << 2) | MethodBuffered,
        }

        [Flags]
        internal enum ShellGetFileInfoFlags : uint
        {
            Icon = 0x000000100,
            LargeIcon = 0x000000000,
            SmallIcon = 0x000000001,
        }

        internal enum CallFlags
        {
            Default = 0x00000001,
            PromptBeforeCalling = 0x00000002,
        }

        internal enum SmsMode
        {
            Receive = 0x00000001,
            Send = 0x00000002,
        }

        internal enum SmsDataEncoding
        {
            Optimal = 0x00000000,
            Gsm = 0x00000001,
            Ucs2 = 0x00000002,
        }

        internal enum DrawIconFlags
        {
            Mask = 0x0001,
            Image = 0x0002,
            /// <summary>
            /// Mask | Image gives 3, which draws both parts of the icon.
            /// </summary>
            Normal = Mask | Image,
        }

        /// <summary>
        /// StringZero and StringZeroExpandable take the implicit values 1 and 2, and DoubleWord is
        /// set to 4; Registry's GetValue accepts only these three types.
        /// </summary>
        internal enum RegistryValueType
        {
            Unknown = 0,
            StringZero,
            StringZeroExpandable,
            DoubleWord = 4,
        }

        /// <summary>
        /// Mirrors the native bitmap header field by field; PlanesAndBitCount is one 32-bit field
        /// standing in for two 16-bit native fields, so on this little-endian layout one plane at
        /// 16 bits per pixel is 1 | (16 &lt;&lt; 16).
        /// </summary>
        internal class BitmapInfoHeader
        {
            public uint Size;
            public int Width;
            public int Height;
            public uint PlanesAndBitCount;
            public uint Compression;
            public uint ImageSize;
            public int HorizontalPixelsPerMeter;
            public int VerticalPixelsPerMeter;
            public uint ColorIndexesActuallyUsed;
            public uint ImportantColorIndexes;
        }

        internal enum PaletteUsage : uint
        {
            RgbColors = 0,
            PaletteColors = 1,
        }

        internal enum DeviceCaps
        {
            BitsPixel = 12,
        }

        internal enum StockObject
        {
            WhiteBrush = 0,
            DefaultPalette = 15,
        }
    }
}
