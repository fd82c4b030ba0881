/*
 * Reads, writes, deletes and tests string values under SOFTWARE\<subkey> in either the local
 * machine or the current user hive, with the subkey name set by the constructor or a fixed
 * default. The read, write and test methods catch every exception, append its message and stack
 * trace to a fixed log file through filehelp.txtWrite, and return a default. The delete methods
 * let exceptions through. Writes to the local machine hive need the right to write there; without
 * it they only log.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace dbhelp
{
    public class regedit
    {
        //save reg in local machine
        private string _appName = "EVMETO_SOFT";
        /// <summary>
        /// Sets the subkey that every method on this instance works under.
        /// </summary>
        public regedit(string appname)
        {
            _appName = appname;
        }
        public regedit()
        {
            _appName = "EVMETO_SOFT";
        }
        /// <summary>
        /// Returns the value's string form, or "" when the subkey or value does not exist, because
        /// the null lookup throws and is caught and logged.
        /// </summary>
        public string GetRegistData_localMachine(string name)
        {
            string registData = "";
            try
            {
                RegistryKey HKLM = Registry.LocalMachine;
                RegistryKey software = HKLM.OpenSubKey("SOFTWARE");
                RegistryKey aimdir = software.OpenSubKey(_appName);
                registData = aimdir.GetValue(name).ToString();
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
            return registData;
        }
        public void WTRegedit_localMachine(string name, string tovalue)
        {
            try
            {
                RegistryKey HKLM = Registry.LocalMachine;
                // SOFTWARE is opened writable because CreateSubKey below creates the subkey when
                // it is absent and opens it otherwise.
                RegistryKey software = HKLM.OpenSubKey("SOFTWARE", true);
                RegistryKey aimdir = software.CreateSubKey(_appName);
                // Passing a string stores a string value and replaces any existing value with the
                // same name.
                aimdir.SetValue(name, tovalue);
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
        }
        /// <summary>
        /// Deletes a subkey named name along with its tree, then a value with the same name; false
        /// makes an absent value no error. An absent application subkey throws here, since nothing
        /// is caught.
        /// </summary>
        public void DeleteRegist_localMachine(string name)
        {
            RegistryKey HKLM = Registry.LocalMachine;
            RegistryKey software = HKLM.OpenSubKey("SOFTWARE", true);
            RegistryKey aimdir = software.OpenSubKey(_appName, true);
            string[] aimnames = aimdir.GetSubKeyNames();
            foreach (string aimKey in aimnames)
            {
                if (aimKey == name)
                    aimdir.DeleteSubKeyTree(name);
            }
            aimdir.DeleteValue(name, false);

        }
        /// <summary>
        /// 判断指定注册表项是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsRegeditExit_localMachine(string name)
        {
            // Checks only value names, not subkey names, and compares with ==, so the case must
            // match exactly. An absent subkey is logged and gives false.
            bool exists = false;
            try
            {
                RegistryKey HKLM = Registry.LocalMachine;
                RegistryKey software = HKLM.OpenSubKey("SOFTWARE");
                RegistryKey aimdir = software.OpenSubKey(_appName);
                string[] keyNames = aimdir.GetValueNames();
                foreach (string keyName in keyNames)
                {
                    if (keyName == name)
                    {
                        exists = true;
                        return exists;
                    }
                }
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
            return exists;
        }
        /// <summary>
        /// Performs the same lookup as the local machine version in the current user hive, opening
        /// the keys writable even though it only reads.
        /// </summary>
        public string GetRegistData_CurrentUser(string name)
        {
            string registData = "";
            try
            {
                RegistryKey HKCU = Registry.CurrentUser;
                RegistryKey software = HKCU.OpenSubKey("SOFTWARE", true);
                RegistryKey aimdir = software.OpenSubKey(_appName, true);
                registData = aimdir.GetValue(name).ToString();
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
            return registData;
        }
        /// <summary>
        /// Works like WTRegedit_localMachine but in the current user hive, which normally needs no
        /// extra rights.
        /// </summary>
        public void WTRegedit_CurrentUser(string name, string tovalue)
        {
            try
            {
                RegistryKey HKCU = Registry.CurrentUser;
                RegistryKey software = HKCU.OpenSubKey("SOFTWARE", true);
                RegistryKey aimdir = software.CreateSubKey(_appName);
                aimdir.SetValue(name, tovalue);
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
        }
        /// <summary>
        /// Deletes in the same order as DeleteRegist_localMachine, and an absent application subkey
        /// throws here as well.
        /// </summary>
        public void DeleteRegist_CurrentUser(string name)
        {
            RegistryKey HKCU = Registry.CurrentUser;
            RegistryKey software = HKCU.OpenSubKey("SOFTWARE", true);
            RegistryKey aimdir = software.OpenSubKey(_appName, true);
            string[] aimnames = aimdir.GetSubKeyNames();
            foreach (string aimKey in aimnames)
            {
                if (aimKey == name)
                    aimdir.DeleteSubKeyTree(name);
            }
            aimdir.DeleteValue(name, false);

        }
        /// <summary>
        /// 判断指定注册表项是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsRegeditExit_CurrentUser(string name)
        {
            // Same value-name check as IsRegeditExit_localMachine, made in the current user hive.
            bool exists = false;
            try
            {
                RegistryKey HKCU = Registry.CurrentUser;
                RegistryKey software = HKCU.OpenSubKey("SOFTWARE", true);
                RegistryKey aimdir = software.OpenSubKey(_appName, true);
                string[] keyNames = aimdir.GetValueNames();
                foreach (string keyName in keyNames)
                {
                    if (keyName == name)
                    {
                        exists = true;
                        return exists;
                    }
                }
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
            return exists;
        }
    }
}
