/*
 * Applies a Windows CE registry text file, read as UTF-16, to the registry line by line. A line
 * starting with '[' sets the hive and Section on one shared write-mode Registry, and each
 * following line starting with a quote or '@' writes a DWORD or string value there through
 * Registry.Transfer. Blank lines and lines starting with ';' are skipped; any other line stops the
 * import with an exception, and values already written stay in place.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Zentevo.Text;

namespace Zentevo.WindowsCE.Win32
{
    public class RegistryFileImporter
    {
        private readonly string _fileName;
        private readonly RegistryFileType _fileType;

        public RegistryFileImporter(string fileName, RegistryFileType fileType)
        {
            _fileName = fileName;
            _fileType = fileType;
            // Both checks run in the constructor, so a missing file or an unsupported type fails
            // before Import can start.
            if (!File.Exists(_fileName))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "File '{0}' not found.", _fileName));
            }
            if (_fileType != RegistryFileType.WindowsCE)
            {
                throw new IOException(string.Format(CultureInfo.InvariantCulture, "Unsupported file type '{0}'.", _fileType));
            }
        }

        public void Import()
        {
            // StreamReader still honours a byte order mark in the file, so Unicode is used only
            // when no mark is present.
            using (StreamReader reader = new StreamReader(_fileName, Encoding.Unicode))
            {
                Registry registry = new Registry();
                registry.Mode = RegistryMode.Write;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Lines are trimmed first, so an indented comment is also skipped.
                    if (line.Length == 0 || line[0] == ';')
                    {
                        continue;
                    }
                    if (StringUtility.StartsWith(line, '['))
                    {
                        SetLocation(registry, line);
                        continue;
                    }
                    if (StringUtility.StartsWith(line, '"') || StringUtility.StartsWith(line, '@'))
                    {
                        SetValue(registry, line);
                        continue;
                    }
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Invalid registry file content: '{0}'", line));
                }
            }
        }

        private static void SetLocation(Registry registry, string line)
        {
            line = line.Trim('[', ']');
            // "[HKEY_LOCAL_MACHINE\Software\X]" becomes HKEY_LOCAL_MACHINE\Software\X and splits
            // into three parts, the first naming the hive.
            string[] sections = line.Split('\\');
            if (sections.Length <= 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Invalid registry file content: '{0}'", line));
            }

            bool unsupportedLocation = false;
            string location = sections[0];
            // IsInterned returns null for a string that isn't in the intern pool, and null matches
            // only the default branch; the comparison is case-sensitive, so "hkey_local_machine"
            // is rejected.
            switch (string.IsInterned(location))
            {
                case "HKEY_CLASSES_ROOT":
                    registry.Location = RegistryHiveKey.ClassesRoot;
                    break;

                case "HKEY_CURRENT_USER":
                    registry.Location = RegistryHiveKey.CurrentUserRoot;
                    break;

                case "HKEY_LOCAL_MACHINE":
                    registry.Location = RegistryHiveKey.LocalMachine;
                    break;

                default:
                    unsupportedLocation = true;
                    break;
            }
            if (unsupportedLocation)
            {
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Invalid registry file content: '{0}'", location));
            }
            // Reset first, so a header naming only a hive writes values directly at that hive's
            // root.
            registry.Section = string.Empty;
            if (sections.Length > 1)
            {
                // Skips the hive name and its backslash: for HKEY_LOCAL_MACHINE (18 chars) the
                // index is 19, which leaves "Software\X".
                int index = location.Length + 1;
                registry.Section = line.Substring(index);
            }
        }

        private static void SetValue(Registry registry, string line)
        {
            // A line without '=' gives -1 here, and the Substring call then throws
            // ArgumentOutOfRangeException.
            int index = line.IndexOf('=');
            // "\"Count\"=dword:0000001a" gives the name Count and the value text dword:0000001a,
            // which is stored as 26.
            string valueName = line.Substring(0, index).Trim().Trim('"');
            string value = line.Substring(index + 1).Trim();
            // "@" names the key's default value, which the registry addresses with an empty name.
            if (valueName == "@")
            {
                valueName = string.Empty;
            }
            if (StringUtility.StartsWith(value, "dword:"))
            {
                // Parsed as base-16 bits, so "ffffffff" becomes -1 instead of overflowing.
                int numValue = Convert.ToInt32(value.Substring(6), 16);
                registry.Transfer(valueName, ref numValue, 0);
                return;
            }
            if (StringUtility.StartsWith(value, "\""))
            {
                // Drops the first and last characters, which are expected to be the surrounding
                // quotes.
                value = value.Substring(1, value.Length - 2);
                AdjustString(ref value);
                registry.Transfer(valueName, ref value, string.Empty);
                return;
            }
            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Unsupported type of value: '{0}'", value));
        }

        private static void AdjustString(ref string text)
        {
            // Unescapes doubled backslashes first, so C:\\dir becomes C:\dir, then turns \" into a
            // plain quote.
            text = text.Replace(@"\\", @"\");
            text = text.Replace(@"\""", @"""");
        }
    }
}
