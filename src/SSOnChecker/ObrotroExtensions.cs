using System;
using Shared;

namespace SSOnChecker
{
    // Adding this class to implement the equals method in other classes which can be used in foreach 
    public class RegistryPair
    {
        public Microsoft.Win32.RegistryKey Hive;
        public string Key;

        /// <summary>
        /// RegistryPair constructor
        /// </summary>
        public RegistryPair() { }

        /// <summary>
        /// RegistryPair constructor
        /// </summary>
        /// <param name="hive"> hive to be used </param>
        /// <param name="key"> key name </param>
        public RegistryPair(Microsoft.Win32.RegistryKey hive, string key)
        {
            Hive = hive;
            Key = key;
        }

        /// <summary>
        /// Hash code of registryPair obj
        /// </summary>
        /// <returns> hascode as int</returns>
        public override int GetHashCode()
        {
            // Hashes only the key name and treats a null key as an empty one. Two pairs with the
            // same key in different hives share a hash but are not equal.
            return (Key ?? "").GetPersistentHashCode();
        }

        /// <summary>
        /// Compare RegistryPair objs
        /// </summary>
        /// <param name="obj"> RegistryPair obj to comare </param>
        /// <returns> true if objs are same, false if false</returns>
        public override bool Equals(object obj)
        {
            RegistryPair other = obj as RegistryPair;
            if (other == null)
                return false;
            // Hives are compared by reference, so the same hive opened twice as separate
            // RegistryKey objects does not count as equal.
            return Hive == other.Hive && Key == other.Key;
        }
    }
}

namespace Shared
{
    public static class ObrotroExtensions
    {
        /// <summary>
        /// Calculate a hash code for the string that stays the same between runs
        /// </summary>
        /// <param name="str"> string to be use to calculate the hash code </param>
        /// <returns></returns>
        public unsafe static int GetPersistentHashCode(this string str)
        {
            fixed (char* src = str)
            {
                int hash1 = (5381 << 16) + 5381;
                int hash2 = hash1;

                // Reads the characters two at a time as 32-bit ints, alternating between the two
                // running hashes.
                int* pint = (int*)src;
                int len = str.Length;
                // Each pass consumes four characters. Example: for length 5, one pass leaves len
                // at 1, and the tail step below mixes in the next int.
                while (len > 2)
                {
                    hash1 = ((hash1 << 5) + hash1 + (hash1 >> 27)) ^ pint[0];
                    hash2 = ((hash2 << 5) + hash2 + (hash2 >> 27)) ^ pint[1];
                    pint += 2;
                    len -= 4;
                }
                if (len > 0)
                    hash1 = ((hash1 << 5) + hash1 + (hash1 >> 27)) ^ pint[0];
                // Combines both lanes. Integer overflow wraps, because the project does not
                // compile this as checked.
                return hash1 + (hash2 * 1566083941);
            }
        }

        /// <summary>
        /// IndexOf with an ordinal comparison by default.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static int CustomIndexOf(this string str, string value, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.IndexOf(value, comparisonType);
        }

        /// <summary>
        /// Start index need to be added in existing IndexOf method for DLL development.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="startIndex"> Property added to start the serach at startIndex</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static int CustomIndexOf(this string str, string value, int startIndex, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.IndexOf(value, startIndex, comparisonType);
        }

        /// <summary>
        /// IndexOf for a char with an ordinal comparison by default.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value char to be entered</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static int CustomIndexOf(this string str, char value, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.IndexOf(value.ToString(), comparisonType);
        }

        /// <summary>
        /// LastIndexOf with an ordinal comparison by default.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static int CustomLastIndexOf(this string str, string value, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.LastIndexOf(value, comparisonType);
        }

        /// <summary>
        /// Start index need to be added in existing LastIndexOf method for DLL development.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="startIndex"> Property added to start the serach at startIndex</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static int CustomLastIndexOf(this string str, string value, int startIndex, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.LastIndexOf(value, startIndex, comparisonType);
        }

        /// <summary>
        /// StartsWith with an ordinal comparison by default.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static bool CustomStartsWith(this string str, string value, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.StartsWith(value, comparisonType);
        }

        /// <summary>
        /// EndsWith with an ordinal comparison by default.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static bool CustomEndsWith(this string str, string value, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.EndsWith(value, comparisonType);
        }

        /// <summary>
        /// Contains with an ordinal comparison by default.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static bool CustomContains(this string str, string value, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.IndexOf(value, comparisonType) >= 0;
        }

        /// <summary>
        /// Contains for a char with an ordinal comparison by default.
        /// </summary>
        /// <param name="str"> string input</param>
        /// <param name="value"> value to be entered</param>
        /// <param name="comparisonType"> StringComparison</param>
        /// <returns></returns>
        public static bool CustomContains(this string str, char value, System.StringComparison comparisonType = StringComparison.Ordinal)
        {
            return str.IndexOf(value.ToString(), comparisonType) >= 0;
        }
    }
}
