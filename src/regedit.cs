using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace dbhelp
{
    public class regedit
    {
        //save reg in lcoal machine
        private string _appName = "EVMETO_SOFT";
        public regedit(string appname)
        {
            _appName = appname;
        }
        public regedit()
        {
            _appName = "EVMETO_SOFT";
        }
        public string GetRegistData_localMachine(string name)
        {
            string registData = "";
            try
            {
                RegistryKey HKML = Registry.LocalMachine;
                RegistryKey software = HKML.OpenSubKey("SOFTWARE");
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
                RegistryKey HKML = Registry.LocalMachine;
                RegistryKey software = HKML.OpenSubKey("SOFTWARE", true);
                RegistryKey aimdir = software.CreateSubKey(_appName);
                aimdir.SetValue(name, tovalue);
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
        }
        public void DeleteRegist_localMachine(string name)
        {
            RegistryKey HKML = Registry.LocalMachine;
            RegistryKey software = HKML.OpenSubKey("SOFTWARE", true);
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
            bool _exit = false;
            try
            {
                RegistryKey HKCU = Registry.LocalMachine;
                RegistryKey software = HKCU.OpenSubKey("SOFTWARE");
                RegistryKey aimdir = software.OpenSubKey(_appName);
                string[] keyNames = aimdir.GetValueNames();
                foreach (string keyName in keyNames)
                {
                    if (keyName == name)
                    {
                        _exit = true;
                        return _exit;
                    }
                }
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
            return _exit;
        }
        public string GetRegistData_CurrentUser(string name)
        {
            string registData = "";
            try
            {
                RegistryKey HKML = Registry.CurrentUser;
                RegistryKey software = HKML.OpenSubKey("SOFTWARE", true);
                RegistryKey aimdir = software.OpenSubKey(_appName, true);
                registData = aimdir.GetValue(name).ToString();
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
            return registData;
        }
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
            bool _exit = false;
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
                        _exit = true;
                        return _exit;
                    }
                }
            }
            catch (Exception e)
            {
                filehelp.txtWrite(e.Message + "\r\n" + e.StackTrace, "c:\\dbhelp_err.txt");
            }
            return _exit;
        }
    }
}
