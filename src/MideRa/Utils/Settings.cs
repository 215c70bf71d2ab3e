/*
 * Stores int and string settings in the current user's registry hive, one subkey per namespace
 * under the product's key. Getters fall back to their default when the subkey or value is missing
 * or of another kind; setters create the subkey as needed.
 */
using Microsoft.Win32;

namespace MideRa.Utils
{
    /// <summary>
    /// The user's settings, kept between runs in the registry under the product's key, one subkey
    /// a namespace.
    /// </summary>
    static class Settings
    {
        private const string ProductKey = "Software\\" + DTEngine.Version.PRODUCT_NAME;

        public static int GetValue(string nameSpace, string key, int defaultValue)
        {
            object value = Read(nameSpace, key);
            // A DWord value reads back as int; a value stored as another kind, such as a string,
            // gives the default.
            return value is int ? (int)value : defaultValue;
        }

        public static void SetValue(string nameSpace, string key, int value)
        {
            Write(nameSpace, key, value, RegistryValueKind.DWord);
        }

        public static string GetString(string nameSpace, string key, string defaultValue)
        {
            object value = Read(nameSpace, key);
            return value is string ? (string)value : defaultValue;
        }

        public static void SetString(string nameSpace, string key, string value)
        {
            Write(nameSpace, key, value, RegistryValueKind.String);
        }

        private static object Read(string nameSpace, string key)
        {
            // OpenSubKey opens read-only and returns null for a missing subkey, so reading never
            // creates keys.
            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(ProductKey + "\\" + nameSpace))
            {
                return regKey == null ? null : regKey.GetValue(key);
            }
        }

        private static void Write(string nameSpace, string key, object value, RegistryValueKind kind)
        {
            // CreateSubKey opens for writing, creating the subkey and any missing parents first.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(ProductKey + "\\" + nameSpace))
            {
                regKey.SetValue(key, value, kind);
            }
        }
    }
}
