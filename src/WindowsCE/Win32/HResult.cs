/*
 * Wraps an HRESULT-style integer, answers whether it equals one of three fixed codes, and shows it
 * to the user through the native ZentevoDisplayLastError call. The three properties compare for
 * exact equality, so any code other than 0, 1 and the Fail value returns false from all three.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zentevo.WindowsCE.Runtime;
using Zentevo.WindowsCE.Win32;

namespace Zentevo.WindowsCE.Win32
{
    public class HResult
    {
        public const int Ok = 0;
        public const int False = 1;
        /// <summary>
        /// As a signed int this value is -2147467259.
        /// </summary>
        public const int Fail = unchecked((int)0x80004005);

        private readonly int _resultCode;

        public HResult(int resultCode)
        {
            _resultCode = resultCode;
        }

        public static int LastError
        {
            get
            {
                return Marshal.GetLastWin32Error();
            }
        }

        public int ResultCode
        {
            get
            {
                return _resultCode;
            }
        }

        public bool IsOk
        {
            get
            {
                return _resultCode == Ok;
            }
        }

        public bool IsFalse
        {
            get
            {
                return _resultCode == False;
            }
        }

        public bool IsFailed
        {
            get
            {
                return _resultCode == Fail;
            }
        }

        public DialogResult Display(
            bool displayResultCodeNumber,
            string caption,
            MessageBoxButtons buttons,
            MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton
            )
        {
            // Buttons, icon and default button occupy separate bits of one style value; for
            // example OKCancel (1) | Hand (16) | Button2 (256) gives 273.
            int type = (int)buttons | (int)icon | (int)defaultButton;
            // The native int is cast directly, so the value it returns is taken as a DialogResult.
            return (DialogResult)NativeMethods.ZentevoDisplayLastError(_resultCode, caption, type, displayResultCodeNumber);
        }
    }
}
