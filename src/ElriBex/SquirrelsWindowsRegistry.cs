/*
 * Wraps Microsoft.Win32 registry access behind the RegistryRootKeys enumeration. The public
 * GetAllValues opens a subkey in one or two hives and hands each to the private recursive
 * GetAllValues, which turns the tree into nested dictionaries; Read fetches one value, falling
 * back from HKCU to HKLM for the combined root and reporting which hive answered; Write and Delete
 * change single values. Failures are logged through SquirrelsCommonLogger and turned into null or
 * false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;

namespace ElriBex
{
    /// <summary>
    /// Class for reading and writing from and to the Windows registry under HKEY_CURRENT_USER and HKEY_LOCAL_MACHINE
    /// </summary>
    public class SquirrelsWindowsRegistry : SquirrelsBaseClass
    {
        /// <summary>
        /// Returns null for UNKNONWN, an empty path or a root the switch does not handle; otherwise
        /// the dictionary read from the chosen hive or hives, or null when none of them has the
        /// subkey.
        /// </summary>
        public static Dictionary<String, Object> GetAllValues(RegistryRootKeys rootDirectory, String subDirectory)
        {
            if (rootDirectory == RegistryRootKeys.UNKNONWN || String.IsNullOrEmpty(subDirectory))
                return null;
            bool hkcr = false;
            bool hkcu = false;
            bool hklm = false;
            // The flags decide which hives are read below; only the combined root sets two, and
            // the blocks run in the order classes root, current user, local machine.
            switch (rootDirectory)
            {
                case RegistryRootKeys.HKEY_CLASSES_ROOT:
                    hkcr = true;
                    break;
                case RegistryRootKeys.HKEY_CURRENT_USER:
                    hkcu = true;
                    break;
                case RegistryRootKeys.HKEY_LOCAL_MACHINE:
                    hklm = true;
                    break;
                case RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE:
                    hkcu = true;
                    hklm = true;
                    break;
                default:
                    return null;
            }

            Dictionary<String, Object> dict = null;
            if (hkcr)
            {
                try
                {
                    // OpenSubKey returns null for a missing path, and the private overload turns a
                    // null key into a null result.
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(subDirectory))
                    {
                        dict = GetAllValues(key);
                    }
                }
                catch (Exception ee)
                {
                    SquirrelsCommonLogger.WriteLine("[SQWPF] [Registry] ERROR: Unable to read all values from registry HKCR\\" + subDirectory + ".  Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                }
            }
            if (hkcu)
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subDirectory))
                    {
                        dict = GetAllValues(key);
                    }
                }
                catch (Exception ee)
                {
                    SquirrelsCommonLogger.WriteLine("[SQWPF] [Registry] ERROR: Unable to read all values from registry HKCU\\" + subDirectory + ".  Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                }
            }
            // Each hive has its own try, so an exception in HKCU is logged and HKLM is still read.
            if (hklm)
            {
                try
                {
                    Dictionary<String, Object> dictHKLM = null;
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subDirectory))
                    {
                        dictHKLM = GetAllValues(key);
                    }
                    // merge
                    if (dict != null && hkcu)
                    {
                        foreach (var kvp in dictHKLM)
                        {
                            if (dict.ContainsKey(kvp.Key) == false)
                                dict.Add(kvp.Key, kvp.Value);
                        }
                    }
                    else
                    {
                        dict = dictHKLM;
                    }
                }
                catch (Exception ee)
                {
                    SquirrelsCommonLogger.WriteLine("[SQWPF] [Registry] ERROR: Unable to read all values from registry HKLM\\" + subDirectory + ".  Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                }
            }
            return dict;
        }

        /// <summary>
        /// Recurses depth first: a key with subkeys maps each subkey name to its own nested
        /// dictionary and does not read its own values, while a leaf key maps value names to their
        /// data. Subkeys whose dictionary is null or empty are left out, as are values that read as
        /// null, so an open key can give an empty dictionary but not null.
        /// </summary>
        static Dictionary<String, Object> GetAllValues(RegistryKey key)
        {
            if (key == null)
                return null;

            Dictionary<String, Object> dict = new Dictionary<String, Object>();
            if (key.SubKeyCount > 0)
            {
                foreach (String sub in key.GetSubKeyNames())
                {
                    // If opening or reading the subkey throws, this empty dictionary stays and the
                    // count check below drops the subkey.
                    Dictionary<String, Object> subdict = new Dictionary<String, Object>();
                    try
                    {
                        using (RegistryKey keysub = key.OpenSubKey(sub))
                        {
                            subdict = GetAllValues(keysub);
                        }
                    }
                    catch (Exception ee)
                    {
                        SquirrelsCommonLogger.WriteLine("[SQWPF] [Registry] ERROR: Unable to read all values from subkey " + sub + ".  Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                    }
                    if (subdict != null && subdict.Count > 0)
                    {
                        // NOTE - the registry allows one name to be placed in many different folders separated by sub dirs
                        //     quick and dirty fix, not graceful at all
                        if (dict.ContainsKey(sub) == false) // already contains the registration
                            dict.Add(sub, subdict);
                    }
                }
            }
            else
            {
                // Each value has its own try, so one unreadable value is logged and skipped
                // without losing the rest.
                foreach (String valueName in key.GetValueNames())
                {
                    try
                    {
                        Object value = key.GetValue(valueName);
                        // NOTE - the registry allows one name to be placed in many different folders separated by sub dirs
                        //     quick and dirty fix, not graceful at all
                        if (value != null && dict.ContainsKey(valueName) == false) // already contains the registration
                            dict.Add(valueName, value);
                    }
                    catch (Exception ee)
                    {
                        SquirrelsCommonLogger.WriteLine("[SQWPF] [Registry] ERROR: Unable to read value " + valueName + " from key " + key.Name + ".  Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Convenience overload that discards which hive the value came from.
        /// </summary>
        public static String Read(RegistryRootKeys rootDirectory, String subDirectory, String key)
        {
            RegistryRootKeys rootKey = RegistryRootKeys.UNKNONWN;
            return Read(rootDirectory, subDirectory, key, out rootKey);
        }
        /// <summary>
        /// Reads a value from the Windows registry under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE
        /// </summary>
        /// <param name="rootDirectory">The root directory to read from, from the RegistryRootKeys enumeration</param>
        /// <param name="subDirectory">The sub directory, not including the root key</param>
        /// <param name="key">The key location</param>
        /// <returns></returns>
        public static String Read(RegistryRootKeys rootDirectory, String subDirectory, String key, out RegistryRootKeys actualRootDirectory)
        {
            // Set before any early return so a caller gets UNKNONWN whenever no value is found.
            actualRootDirectory = RegistryRootKeys.UNKNONWN;
            if (rootDirectory == RegistryRootKeys.UNKNONWN || String.IsNullOrEmpty(subDirectory) || String.IsNullOrEmpty(key))
                return null;

            // read the value
            Object val = null;
            String valString = null;

            // Classes root is the default, so a root other than the HKCU, HKLM and combined ones
            // reads from HKEY_CLASSES_ROOT.
            RegistryKey regKey = Registry.ClassesRoot;
            if (rootDirectory == RegistryRootKeys.HKEY_CURRENT_USER || rootDirectory == RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE)
                regKey = Registry.CurrentUser;
            else if (rootDirectory == RegistryRootKeys.HKEY_LOCAL_MACHINE)
                regKey = Registry.LocalMachine;

            try
            {
                // Registry.GetValue takes a full path starting with the hive name from
                // regKey.ToString(), e.g. HKEY_CURRENT_USER\Software\App; with a null default, a
                // missing key and a missing value both give null.
                val = Registry.GetValue(regKey.ToString() + @"\" + subDirectory, key, null);

                // Only the combined root falls back, and regKey is switched first so both the log
                // message and actualRootDirectory name HKLM.
                if (val == null && rootDirectory == RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE)
                {
                    regKey = Registry.LocalMachine;
                    val = Registry.GetValue(regKey.ToString() + @"\" + subDirectory, key, null);
                }
            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("Unable to read from registry (" + regKey.ToString() + @"\" + subDirectory + "). Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
            }
            if (val == null)
                return null;
            // Non-string data such as a DWORD comes back in its ToString form, e.g. 1 as "1".
            valString = val.ToString();

            // Derived from the hive that produced the value, so the combined root is never
            // reported here.
            if (regKey == Registry.ClassesRoot)
                actualRootDirectory = RegistryRootKeys.HKEY_CLASSES_ROOT;
            else if (regKey == Registry.CurrentUser)
                actualRootDirectory = RegistryRootKeys.HKEY_CURRENT_USER;
            else if (regKey == Registry.LocalMachine)
                actualRootDirectory = RegistryRootKeys.HKEY_LOCAL_MACHINE;
            return valString;
        }

        /// <summary>
        /// Writes a value to the Windows registry under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE
        /// </summary>
        /// <param name="rootDirectory">The root directory to read from, from the RegistryRootKeys enumeration</param>
        /// <param name="subDirectory">The sub directory, not including the root key</param>
        /// <param name="key">The key location</param>
        /// <param name="value">The value to set</param>
        /// <param name="createDir">Should we attempt to create the directory if it isn't there?  Default is false.</param>
        /// <returns></returns>
        public static bool Write(RegistryRootKeys rootDirectory, String subDirectory, String key, String value)
        {
            // Shorthand for a string value written without the createDir step.
            return Write(rootDirectory, subDirectory, key, value, RegistryValueKind.String, false);
        }
        public static bool Write(RegistryRootKeys rootDirectory, String subDirectory, String key, Object value, RegistryValueKind valueKind)
        {
            return Write(rootDirectory, subDirectory, key, value, valueKind, false);
        }
        public static bool Write(RegistryRootKeys rootDirectory, String subDirectory, String key, Object value, RegistryValueKind valueKind, bool createDir)
        {
            if (String.IsNullOrEmpty(subDirectory))
                return false;

            if (rootDirectory == RegistryRootKeys.UNKNONWN || String.IsNullOrEmpty(subDirectory) || String.IsNullOrEmpty(key))
                return false;

            // The combined root is refused for writes, so a value is never written to both hives
            // and the HKCU branch below is reached only for HKEY_CURRENT_USER.
            if (rootDirectory == RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE)
                return false;

            // As in Read, roots other than HKCU and HKLM fall back to HKEY_CLASSES_ROOT.
            RegistryKey regKey = Registry.ClassesRoot;
            if (rootDirectory == RegistryRootKeys.HKEY_CURRENT_USER || rootDirectory == RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE)
                regKey = Registry.CurrentUser;
            else if (rootDirectory == RegistryRootKeys.HKEY_LOCAL_MACHINE)
                regKey = Registry.LocalMachine;

            // attempt to create the key if we need to
            if (createDir)
            {
                bool subKeyExists = false;
                try
                {
                    using (RegistryKey sub = regKey.OpenSubKey(subDirectory))
                    {
                        if (sub != null)
                            subKeyExists = true;
                    }
                }
                catch
                {
                    // Any exception while probing leaves subKeyExists false, so the code below
                    // tries to create the key.
                    ;
                }
                // When subKeyExists is false, CreateSubKey is called; it also opens a key that
                // already exists.
                if (subKeyExists == false)
                {
                    try
                    {
                        using (RegistryKey sub = regKey.CreateSubKey(subDirectory))
                        {
                            if (sub != null)
                                SquirrelsCommonLogger.WriteLine("[SQWPF] [REG] Created key: " + rootDirectory.ToString() + " " + subDirectory);
                        }
                    }
                    catch (Exception ee)
                    {
                        // A failed create ends the write with false before any value is set.
                        SquirrelsCommonLogger.WriteLine("[SQWPF] [REG] ERROR: Unable to create key: " + rootDirectory.ToString() + " " + subDirectory + ". Exception: " + ee.Message);
                        return false;
                    }
                }
            }

            // write the value
            try
            {
                // String values use the SetValue overload that infers the kind from the value's
                // type; every other kind is passed explicitly, so value must already have a
                // matching type, e.g. an int for DWord, or SetValue throws and the write returns
                // false.
                switch (valueKind)
                {
                    case RegistryValueKind.String:
                        {
                            Microsoft.Win32.Registry.SetValue(regKey.ToString() + @"\" + subDirectory, key, value);
                            break;
                        }
                    default:
                        {
                            Microsoft.Win32.Registry.SetValue(regKey.ToString() + @"\" + subDirectory, key, value, valueKind);
                            break;
                        }
                }

            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("Unable to write to registry (" + regKey.ToString() + @"\" + subDirectory + "). Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                return false;
            }

            // True only means SetValue did not throw.
            return true;
        }

        /// <summary>
        /// Deletes a value from the Windows registry under HKEY_CURRENT_USER or HKEY_LOCAL_MACHINE
        /// </summary>
        /// <param name="rootDirectory">The root directory to read from, from the RegistryRootKeys enumeration</param>
        /// <param name="subDirectory">The sub directory, not including the root key</param>
        /// <param name="key">The key location</param>
        /// <returns></returns>
        public static bool Delete(RegistryRootKeys rootDirectory, String subDirectory, String key)
        {
            // Every root listed here is refused; whatever gets through is deleted under
            // Registry.CurrentUser.
            if (rootDirectory == RegistryRootKeys.UNKNONWN
                || rootDirectory == RegistryRootKeys.HKEY_CLASSES_ROOT
                || rootDirectory == RegistryRootKeys.HKEY_LOCAL_MACHINE
                || rootDirectory == RegistryRootKeys.HKEY_CURRENT_USER_AND_LOCAL_MACHINE)
                return false;

            // Opened writable, as DeleteValue requires. If the subkey is missing this is null, the
            // DeleteValue call throws, and the exception is logged with the subkey path and turned
            // into false.
            RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subDirectory, true);
            try
            {
                // DeleteValue without a second argument throws when the value does not exist, so
                // deleting a missing value also returns false.
                subKey.DeleteValue(key);
            }
            catch (Exception ee)
            {
                SquirrelsCommonLogger.WriteLine("Unable to delete from registry (" + (subKey != null ? subKey.ToString() : subDirectory) + "). Exception: " + ee.Message, SquirrelsCommonLogger.SquirrelsCommonLoggingLevel.Production);
                return false;
            }
            finally
            {
                // Closed in finally so the handle is released on success and on failure alike.
                if (subKey != null)
                    subKey.Close();
            }
            return true;
        }
    }
}
