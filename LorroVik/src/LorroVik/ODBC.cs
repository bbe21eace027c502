/*
 * Removes the text RDAC from a Disabled value in the current user's registry hive, once for each
 * version subkey of one application key. For every version it opens the PlugIns subkey for writing
 * and writes the value back only when it was non-empty.
 */
using System;
using Microsoft.Win32;

namespace LorroVik
{
    public class ODBC
    {
        private const string FILEMAKER_PRO
            = @"Software\FileMaker\FileMaker Pro";
        private const string FILEMAKER_PLUGINS
            = @"\PlugIns";
        private const string FILEMAKER_DISABLED
            = @"Disabled";
        private const string FILEMAKER_ODBC_DISABLED_VALUE
            = @"RDAC";

        /// <summary>
        /// The application key must exist: if OpenSubKey returns null, GetSubKeyNames throws before
        /// the loop and outside the try.
        /// </summary>
        public void enable()
            {
                RegistryKey subkey
                    = Registry.CurrentUser.OpenSubKey(FILEMAKER_PRO);

                string[] subkeys = subkey.GetSubKeyNames();

                RegistryKey version;

                string disabled;

                foreach (string s in subkeys)
                {
                    // A version without a PlugIns subkey gets null from OpenSubKey, so GetValue
                    // throws; the catch then skips that version and moves on to the next one.
                    try
                    {
                        version
                            = subkey.OpenSubKey(s + FILEMAKER_PLUGINS, true);

                        disabled
                            = (string)version.GetValue(FILEMAKER_DISABLED, string.Empty);

                        // Replace removes every occurrence, so "RDAC" becomes an empty string and
                        // is written back as empty; a missing or empty value is left untouched.
                        if (disabled != string.Empty)
                        {
                            disabled
                                = disabled.Replace(FILEMAKER_ODBC_DISABLED_VALUE,
                                                        string.Empty);

                            version.SetValue(FILEMAKER_DISABLED, disabled);
                        }

                        version.Close();
                    }
                    catch (Exception)
                    {
                        // key folder not found - no plugins installed
                    }
                }

                subkey.Close();
            }
    }
}
