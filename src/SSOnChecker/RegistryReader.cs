using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SSOnChecker
{
    // Wrapper around any system calls to the registry.
    // General documentation: https://source.winehq.org/WineAPI/RegQueryValueExW.html, also
    // https://learn.microsoft.com/en-us/windows/win32/api/winreg/nf-winreg-regqueryvaluexw?redirectedfrom=MSDN
    public class RegistryReader : IRegistryReader
    {
        /// <summary>
        /// Returns one pair per direct child of the key, each holding the same hive and the full
        /// child path. A missing key gives an empty list rather than an error, so callers can treat
        /// "not configured" as "no entries".
        /// </summary>
        public List<RegistryPair> ReadSubkeys(RegistryKey hive, string key)
        {
            RegistryKey? rootKey = hive.OpenSubKey(key);

            if (rootKey == null)
            {
                // Possibly not found
                return new List<RegistryPair>();
            }
            else
            {
                List<RegistryPair> result = new List<RegistryPair>();
                // Only direct children are listed; deeper levels are not walked.
                foreach (var subkeyName in rootKey.GetSubKeyNames())
                {
                    result.Add(new RegistryPair(hive, key + "\\" + subkeyName));
                }
                rootKey.Close();
                return result;
            }
        }

        /// <summary>
        /// Reads every value under the key into a name-to-text map. A missing key gives an empty
        /// map.
        /// </summary>
        public Dictionary<string, string> ReadAllValues(RegistryKey hive, string key)
        {
            RegistryKey? rootKey = hive.OpenSubKey(key);

            if (rootKey == null)
            {
                // Possibly not found
                return new Dictionary<string, string>();
            }
            else
            {
                string[] registryValueNames = rootKey.GetValueNames();
                Dictionary<string, string> result = new Dictionary<string, string>();
                foreach (string name in registryValueNames)
                {
                    // Values that are not strings (DWORD, binary, multi-string) come back as null
                    // here, so the map can hold null entries for names that do exist.
                    string? value = rootKey.GetValue(name) as string;
                    result[name] = value;
                }
                rootKey.Close();
                return result;
            }
        }

        /// <summary>
        /// The key is a full path starting with the hive name, as Registry.GetValue expects. A
        /// missing key or value gives the default. The cast throws if the stored type does not
        /// match T.
        /// </summary>
        public T? GetValueOrDefault<T> (string key, string valueName, T? defaultValue)
        {
            return (T?)(Registry.GetValue (key, valueName, defaultValue) ?? defaultValue);
        }

        public string GetValueOrEmptyString(string key, string valueName)
        {
            // A missing key, a missing value and a non-string value all collapse to the empty
            // string.
            return Registry.GetValue(key, valueName, "") as string ?? "";
        }

        // Read a string policy from the registry.
        public bool ReadPolicy (string key, string valueName, bool defaultValue)
        {
			// Comparison is case-insensitive, so "True" and "TRUE" count as true.
			string policyValue = Dependencies.Registry.GetValueOrEmptyString(key, valueName).ToLowerInvariant();

            if (policyValue == "true")
            {
                return true;
            }
            if (policyValue == "false")
            {
                return false;
            }
            // Any other text, including numbers such as "1" or "0", and an absent value fall back
            // to the default.
            return defaultValue;
        }
    }
}
