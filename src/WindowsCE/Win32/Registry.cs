/*
 * Reads or writes one named setting at a time under a registry path built from a hive choice, an
 * optional vendor/application prefix and an optional Section, with Mode setting the direction of
 * every Transfer call. The public Transfer overloads map strings, ints, bools, colours and string
 * arrays onto the private object-based Transfer, which opens or creates the key through the nested
 * RegistryKey and closes it in a finally block. RegistryKey calls coredll with raw handles,
 * storing ints as DWORD values and everything else as Unicode strings. In Read mode a missing key
 * or value yields the supplied default; in Write mode the ref variable keeps the value that was
 * stored.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using Zentevo.Text;
using Zentevo.WindowsCE.Runtime;

namespace Zentevo.WindowsCE.Win32
{
    public class Registry
    {
        private readonly string _manufacturer;
        private readonly string _applicationName;
        /// <summary>
        /// Null until set; a null or empty Section adds nothing to the path.
        /// </summary>
        private string _section;
        private RegistryMode _mode = RegistryMode.Read;
        private RegistryHiveKey _location = RegistryHiveKey.CurrentUserSoftware;

        public Registry(string manufacturer, string applicationName)
        {
            _manufacturer = manufacturer;
            _applicationName = applicationName;
        }

        /// <summary>
        /// The importer uses this constructor and sets only root-hive locations, where the empty
        /// vendor and application names aren't part of the path.
        /// </summary>
        public Registry()
        {
            _manufacturer = string.Empty;
            _applicationName = string.Empty;
        }

        public RegistryMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public string Section
        {
            get { return _section; }
            set { _section = value; }
        }

        public RegistryHiveKey Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// The importer's constructor throws when the file is missing or the type is unsupported,
        /// so nothing is written in those cases.
        /// </summary>
        public static void ImportFromFile(string fileName)
        {
            RegistryFileImporter importer = new RegistryFileImporter(fileName, RegistryFileType.WindowsCE);
            importer.Import();
        }

        public void Transfer(string name, ref string theValue, string defaultValue)
        {
            object value = theValue;
            Transfer(name, ref value, defaultValue, typeof(string));
            theValue = (string)value;
        }

        public void Transfer(string name, ref int theValue, int defaultValue)
        {
            object value = theValue;
            Transfer(name, ref value, defaultValue, typeof(int));
            // In Read mode a value stored as a string is parsed by Convert.ToInt32, which throws
            // when the text isn't numeric.
            theValue = Convert.ToInt32(value);
        }

        public void Transfer(string name, ref bool theValue, bool defaultValue)
        {
            object value = theValue;
            // A bool goes through the int path, so it is stored as a DWORD 0 or 1; on reading, any
            // nonzero number gives true.
            Transfer(name, ref value, defaultValue, typeof(int));
            theValue = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A colour is split into three int values named, for example, "Back.R", "Back.G" and
        /// "Back.B"; alpha isn't stored, so a read colour is always opaque, and a stored component
        /// outside 0 to 255 makes Color.FromArgb throw.
        /// </summary>
        public void Transfer(string name, ref Color theValue, Color defaultValue)
        {
            int valueR = theValue.R;
            int valueG = theValue.G;
            int valueB = theValue.B;
            Transfer(name + ".R", ref valueR, defaultValue.R);
            Transfer(name + ".G", ref valueG, defaultValue.G);
            Transfer(name + ".B", ref valueB, defaultValue.B);
            // In Write mode the caller's colour is left as it is.
            if (Mode == RegistryMode.Read)
            {
                theValue = Color.FromArgb(valueR, valueG, valueB);
            }
        }

        /// <summary>
        /// Arrays are joined with ';' into one string value and split on ';' when read, so
        /// {"a","b"} is stored as "a;b", and an element that itself contains ';' comes back as two
        /// elements.
        /// </summary>
        public void Transfer(string name, ref string[] theValues, string[] defaultValues)
        {
            if (Mode == RegistryMode.Read)
            {
                string defaultText = string.Empty;
                foreach (string defaultValue in defaultValues)
                {
                    if (defaultText.Length == 0)
                    {
                        defaultText = defaultValue;
                        continue;
                    }
                    defaultText += ";" + defaultValue;
                }
                string valuesText = string.Empty;
                Transfer(name, ref valuesText, defaultText);
                // An empty stored or default string splits into an array holding one empty string,
                // not an empty array.
                theValues = valuesText.Split(';');
                return;
            }

            string text = string.Empty;
            foreach (string value in theValues)
            {
                if (text.Length == 0)
                {
                    text = value;
                    continue;
                }
                text += ";" + value;
            }
            Transfer(name, ref text, string.Empty);
        }

        private void Transfer(string name, ref object theValue, object defaultValue, Type type)
        {
            // Builds the registry location string
            string registryString = string.Empty;
            RegistryKey regKey;
            // With vendor "Vendor", application "App" and Section "Options", the path becomes
            // Software\Vendor\App\Options under the chosen hive.
            if (_location == RegistryHiveKey.CurrentUserSoftware)
            {
                registryString = @"Software\" + _manufacturer + @"\" + _applicationName;
                regKey = RegistryRootKey.CurrentUser;
            }
            else if (_location == RegistryHiveKey.LocalMachineSoftware)
            {
                registryString = @"Software\" + _manufacturer + @"\" + _applicationName;
                regKey = RegistryRootKey.LocalMachine;
            }
            else if (_location == RegistryHiveKey.CurrentUserRoot)
            {
                // For the root hives the path starts empty, so a set Section is the whole path.
                regKey = RegistryRootKey.CurrentUser;
            }
            else if (_location == RegistryHiveKey.LocalMachine)
            {
                regKey = RegistryRootKey.LocalMachine;
            }
            else
            {
                // Every other Location value, including ClassesRoot, falls through to the classes
                // root.
                regKey = RegistryRootKey.ClassesRoot;
            }
            if (!StringUtility.IsNullOrEmpty(_section))
            {
                // The separator is added only after a non-empty prefix, so a root hive with
                // Section "X\Y" yields exactly "X\Y".
                registryString += (registryString.Length > 0 ? @"\" : string.Empty) + _section;
            }

            if (_mode == RegistryMode.Write)
            {
                // Creating also succeeds for a key that already exists, so Write mode never needs
                // to test whether the key is there.
                regKey = regKey.CreateSubKey(registryString);
            }
            else
            {
                // A key that doesn't exist is not created on a read; the default is returned
                // instead.
                regKey = regKey.OpenSubKey(registryString, false);
                if (regKey == null)
                {
                    theValue = defaultValue;
                    return;
                }
            }

            try
            {
                if (_mode == RegistryMode.Read)
                {
                    theValue = regKey.GetValue(name, defaultValue);
                }
                else if (type == Type.GetType("System.Int32"))
                {
                    regKey.SetValue(name, Convert.ToInt32(theValue));
                }
                else
                {
                    regKey.SetValue(name, theValue);
                }
            }
            finally
            {
                // Close throws when the native close fails, which can replace an exception thrown
                // inside the try block.
                regKey.Close();
            }
        }

        /// <summary>
        /// The three constants are the predefined root-key handles of the classes root, current
        /// user and local machine hives; each property returns a new key object that holds only the
        /// root.
        /// </summary>
        private sealed class RegistryRootKey
        {
            private const uint HKeyClassesRoot = 0x80000000;
            private const uint HKeyCurrentUser = 0x80000001;
            private const uint HKeyLocalMachine = 0x80000002;

            private RegistryRootKey()
            {
            }

            public static RegistryKey CurrentUser
            {
                get
                {
                    return new RegistryKey(HKeyCurrentUser);
                }
            }

            public static RegistryKey LocalMachine
            {
                get
                {
                    return new RegistryKey(HKeyLocalMachine);
                }
            }

            public static RegistryKey ClassesRoot
            {
                get
                {
                    return new RegistryKey(HKeyClassesRoot);
                }
            }
        }

        private class RegistryKey
        {
            private const string NullString = "(null)";
            private readonly uint _hrootkey;                // Root key
            /// <summary>
            /// Filled through ref by the native create and open calls; it stays 0 on a key object
            /// that holds only a root.
            /// </summary>
            private int _hkey;                                              // Current key

            public RegistryKey(uint hrootkey)
            {
                _hrootkey = hrootkey;
            }

            public RegistryKey(uint hrootkey, int hkey)
            {
                _hrootkey = hrootkey;
                _hkey = hkey;
            }

            /// <summary>
            /// The name is copied into a char array with two trailing nulls, so "Options" (7 chars)
            /// becomes 9 chars.
            /// </summary>
            public RegistryKey CreateSubKey(string subkey)
            {
                int disposition = 0;
                int length = subkey.Length;
                char[] subKeyName = new char[length + 2];
                int securityAttributes = 0;

                for (int index = 0; index < length; index++)
                {
                    subKeyName[index] = subkey[index];
                }

                subKeyName[length] = '\0';
                subKeyName[length + 1] = '\0';

                // Class name empty, options 0, access mask 0; any nonzero result code makes the
                // method return null.
                int code = NativeMethods.RegCreateKeyEx(_hrootkey, subKeyName, 0, string.Empty, 0, 0, ref securityAttributes, ref _hkey, ref disposition);
                if (code != 0)
                {
                    return null;
                }

                // After creating, the created handle is closed and the key is opened a second time
                // by path; the returned object carries that newly opened handle.
                NativeMethods.RegCloseKey((uint)_hkey);
                return OpenSubKey(subkey, true);
            }

            /// <summary>
            /// The native call writes the opened handle into this object's own _hkey, and the
            /// returned object receives a copy of it; the writeable argument is not passed on.
            /// </summary>
            public RegistryKey OpenSubKey(string subkey, bool writeable)
            {
                int code = NativeMethods.RegOpenKeyEx(_hrootkey, subkey, 0, 0, ref _hkey);
                if (code == 0)
                {
                    return new RegistryKey(_hrootkey, _hkey);
                }

                return null;
            }

            /// <summary>
            /// Reads in two passes: the first call, with no buffer, reports type and size, and a
            /// missing value or a size of 0 returns the default; the second call fills a buffer of
            /// exactly that size.
            /// </summary>
            public object GetValue(string name, object defaultValue)
            {
                NativeMethods.RegistryValueType type = NativeMethods.RegistryValueType.Unknown;
                int size = 0;
                byte[] data = null;
                int code = NativeMethods.RegQueryValueEx((uint)_hkey, name, 0, ref type, data, ref size);

                if (code != 0)
                {
                    return defaultValue;
                }                                              
                if (size == 0)
                {
                    return defaultValue;
                }                                           

                data = new byte[size];          
                code = NativeMethods.RegQueryValueEx((uint)_hkey, name, 0, ref type, data, ref size);    

                if (type == NativeMethods.RegistryValueType.DoubleWord)
                {
                    int b0 = data[0];
                    int b1 = data[1];
                    int b2 = data[2];
                    int b3 = data[3];
                    // The four bytes are assembled little-endian: 2A 00 00 00 gives 42, and FF FF
                    // FF FF gives -1.
                    int theValue = (b0 | (b1 << 8)) | ((b2 | (b3 << 8)) << 0x10);

                    if (code != 0)
                    {
                        return defaultValue;
                    }
                    return theValue;
                }
                if ((type == NativeMethods.RegistryValueType.StringZero)
                        || (type == NativeMethods.RegistryValueType.StringZeroExpandable))
                {
                    string text = string.Empty;
                    int index = 0;
                    // Each two bytes are one little-endian UTF-16 char; null chars, such as a
                    // stored terminator, are dropped.
                    while (index + 1 < size)
                    {
                        // For example, the bytes 48 00 69 00 00 00 produce "Hi".
                        char c = (char)(data[index] | (data[index + 1] << 8));
                        if (c != 0)
                        {
                            text = text + c;
                        }
                        index += 2;
                    }
                    if (text == null)
                    {
                        text = NullString;
                    }

                    if (code != 0)
                    {
                        return defaultValue;
                    }
                    return text;
                }
                // Any other stored type, such as binary data, throws instead of returning the
                // default.
                throw new NotSupportedException("RegistryKey: Unsupported type: " + type);
            }

            public void SetValue(string name, object value)
            {
                int code;
                byte[] data;

                if ((value) != null && (value.GetType() == Type.GetType("System.Int32")))
                {
                    // BitConverter uses the machine's byte order, which matches the little-endian
                    // order GetValue reads back.
                    data = BitConverter.GetBytes((int)value);
                    code = NativeMethods.RegSetValueEx(
                        (uint)_hkey, 
                        name,
                        0, 
                        NativeMethods.RegistryValueType.DoubleWord, 
                        data, 
                        data.GetLength(0)
                        );
                }
                else
                {
                    // A null is stored as the text "(null)" rather than as an empty value.
                    if (value == null)
                    {
                        value = NullString;
                    }
                    // Any value that is neither an Int32 nor a string fails this cast with
                    // InvalidCastException; the bytes carry no terminating null, which GetValue
                    // doesn't need because it drops null chars.
                    data = Encoding.Unicode.GetBytes((string)value);
                    code = NativeMethods.RegSetValueEx(
                        (uint)_hkey, 
                        name,
                        0, 
                        NativeMethods.RegistryValueType.StringZero,
                        data, 
                        data.GetLength(0)
                        );
                }

                // A failed write throws and includes the native result code in the message.
                if (code != 0)
                {
                    throw new InvalidOperationException("RegistryKey: SetValue() failed: " + code);
                }
            }

            public void Close()
            {
                int code = NativeMethods.RegCloseKey((uint)_hkey);

                if (code != 0)
                {
                    throw new InvalidOperationException("RegistryKey: Close() failed: " + code);
                }
            }
        }
    }
}
