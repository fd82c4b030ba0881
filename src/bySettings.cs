using System;
using System.Windows.Forms;

namespace dbhelp
{
    public static class bySettings
    {
        /// <summary>
        /// True only when the dialog closes with OK.
        /// </summary>
        public static bool setServer_djb()
        {
            FrmSetServer frm = new FrmSetServer();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 用来接收服务器方配置的注册码
        /// </summary>
        /// <returns></returns>
        public static bool setClientRegCode(string regCode)
        {
            // The decrypted code must hold at least five ';' fields, laid out as getClientRegCode
            // builds them. Fields 0 and 4 are ignored.
            string strCode = DES.DecryptDES(regCode);
            string[] ss1 = strCode.Split(';');
            if (ss1.Length >= 5)
            {
                string server = ss1[1];
                string appname = ss1[2];
                string uid = DES.EncryptDES(ss1[3]);
                xmlTools.setConfigValue("BY_SERVER", server);
                // Field 2 is stored under BY_UID and field 3, encrypted again, under BY_CODE.
                // getClientRegCode reads them back from the same keys.
                xmlTools.setConfigValue("BY_UID", appname);
                xmlTools.setConfigValue("BY_CODE", uid);
                return true;
            }
            return false;
        }
        public static void showClientRegCode()
        {
            frmShowRegCode frm = new frmShowRegCode();
            frm._regCode = getClientRegCode();
            frm.ShowDialog();
        }
        public static String getClientRegCode()
        {
            //www.;100005;datebase;1000;jlf
            string server = xmlTools.getConfigValue("BY_SERVER");
            string uid = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
            string appname = xmlTools.getConfigValue("BY_UID");
            // Rebuilds the five-field layout so setClientRegCode can read it back.
            string str1 = "www.;" + server + ";" + appname + ";" + uid + ";jlf";
            return DES.EncryptDES(str1);
        }
        public static void setAppInstallPath(string appName)
        {
            regedit reg = new regedit();
            // Stores the startup path as value appName under the default subkey of regedit in
            // HKLM.
            reg.WTRegedit_localMachine(appName, xmlTools.getStarPath());
        }
        public static string getAppInstallPath(string appName)
        {
            regedit reg = new regedit();
            if (reg.IsRegeditExit_localMachine(appName))
            {
                return reg.GetRegistData_localMachine(appName);
            }
            // Empty string when the value is absent.
            return "";

        }
        public static bool setServerForClient()
        {
            frmSetServerSocket frm = new frmSetServerSocket();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                return true;
            }
            return false;
        }
        public static erpValue getErpValue(string vName)
        {
            erpValue value = new erpValue();
            // If the slot holds an object of another type, the cast throws and the fresh default
            // instance is returned.
            try
            {
                value = (erpValue)AppDomain.CurrentDomain.GetData(vName);
            }
            catch (Exception)
            {

            }
            return value;
        }
        public static erpValue getErpValue()
        {
            return getErpValue("mydata");
        }
        public static erpValue getAppValue()
        {
            // Values are kept per application, keyed by APP_NAME from config, so getAppValue and
            // setAppValue share one slot.
            string aii = xmlTools.getConfigValue("APP_NAME");
            return getErpValue(aii);
        }
        public static void setAppValue(erpValue my)
        {
            string aii = xmlTools.getConfigValue("APP_NAME");
            AppDomain.CurrentDomain.SetData(aii, my);
        }
        /// <summary>
        /// 获取系统参数配置
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        public static string get_Sys_info(string dbname, string cid)
        {
            // Single quotes are doubled to stay inside the SQL literal; a null cid queries for ''.
            return help_sql.GetValue(dbname, "select cvalue from sys_info where cid='" + (cid ?? "").Replace("'", "''") + "'");
            
        }
    }
}
