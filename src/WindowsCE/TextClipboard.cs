/*
 * Puts, reads, clears and tests Unicode text on the system clipboard through the coredll clipboard
 * calls. Put, Get and Clear each open the clipboard with no owner window and close it on every way
 * out; a failed open makes Put and Clear do nothing and Get return an empty string.
 */
using System;
using System.Runtime.InteropServices;
using Zentevo.WindowsCE.Runtime;

namespace Zentevo.WindowsCE
{
    public sealed class TextClipboard
    {
        /// <summary>
        /// 13 is the standard Unicode text clipboard format.
        /// </summary>
        private const int UnicodeText = 13;

        private TextClipboard()
        {
        }

        public static void Put(string text)
        {
            if (NativeMethods.OpenClipboard(IntPtr.Zero))
            {
                // A zero handle counts as failure: the clipboard is closed without being emptied,
                // so its previous content stays.
                IntPtr ptrUnicode = Memory.StringToGlobalHandleUnicode(text);
                if (ptrUnicode == IntPtr.Zero)
                {
                    NativeMethods.CloseClipboard();
                    return;
                }
                // Emptying before setting removes the old data in every format, so after Put the
                // clipboard holds only the new text.
                NativeMethods.EmptyClipboard();
                bool owned = NativeMethods.SetClipboardData(UnicodeText, ptrUnicode) != IntPtr.Zero;
                NativeMethods.CloseClipboard();
                // Once set, the memory belongs to the clipboard; only memory it refused is freed here.
                if (!owned)
                {
                    NativeMethods.LocalFree(ptrUnicode);
                }
            }
        }

        public static void Clear()
        {
            if (NativeMethods.OpenClipboard(IntPtr.Zero))
            {
                NativeMethods.EmptyClipboard();
                NativeMethods.CloseClipboard();
            }
        }

        public static string Get()
        {
            if (NativeMethods.OpenClipboard(IntPtr.Zero))
            {
                IntPtr ptrUnicode = NativeMethods.GetClipboardData(UnicodeText);
                if (ptrUnicode == IntPtr.Zero)
                {
                    NativeMethods.CloseClipboard();
                    return string.Empty;
                }
                // The handle stays the clipboard's, so the text is copied out and nothing is freed.
                string text = Marshal.PtrToStringUni(ptrUnicode);
                NativeMethods.CloseClipboard();
                return text;
            }
            return string.Empty;
        }

        /// <summary>
        /// Checking whether a format is present doesn't require the clipboard to be open, so this
        /// is the only member that doesn't open it.
        /// </summary>
        public static bool IsText()
        {
            return NativeMethods.IsClipboardFormatAvailable(UnicodeText);
        }
    }
}
