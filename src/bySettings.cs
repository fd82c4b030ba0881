/*
 * Stores and shows connection settings and shares values within the process. The registration code
 * works in both directions: getClientRegCode builds a five-field string from the BY_SERVER, BY_UID
 * and BY_CODE config entries and passes it through DES.EncryptDES, and setClientRegCode takes such
 * a code apart and writes those entries back. Other members open setting dialogs, keep an install
 * path in the machine registry through regedit, and read or store erpValue objects in named data
 * slots of the current AppDomain.
 */
using System;
using System.Windows.Forms;

namespace dbhelp
{
    public static class bySettings
    {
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
            // The decoded text must have at least five ';'-separated fields. Fields 1 to 3 are
            // server, uid and pwd, and fields 0 and 4 are ignored. A shorter code writes nothing
            // and returns false.
            string strCode = DES.DecryptDES(regCode);
            string[] parts = strCode.Split(';');
            if (parts.Length >= 5)
            {
                string server = parts[1];
                string uid = parts[2];
                // pwd is stored only after DES.EncryptDES, which matches getClientRegCode running
                // BY_CODE through DES.DecryptDES before placing it in the code.
                string pwd = DES.EncryptDES(parts[3]);
                xmlTools.setConfigValue("BY_SERVER", server);
                xmlTools.setConfigValue("BY_UID", uid);
                xmlTools.setConfigValue("BY_CODE", pwd);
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
            string pwd = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
            string uid = xmlTools.getConfigValue("BY_UID");
            // The fixed first and last fields keep server, uid and pwd at the positions 1 to 3
            // that setClientRegCode reads.
            string strCode = "www.;" + server + ";" + uid + ";" + pwd + ";jlf";
            return DES.EncryptDES(strCode);
        }
        public static void setAppInstallPath(string appName)
        {
            regedit reg = new regedit();
            reg.WTRegedit_localMachine(appName, xmlTools.getStarPath());
        }
        public static string getAppInstallPath(string appName)
        {
            regedit reg = new regedit();
            // Checking for the value first returns "" without going through the read method's
            // exception handling when only the value is absent.
            if (reg.IsRegeditExit_localMachine(appName))
            {
                return reg.GetRegistData_localMachine(appName);
            }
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
            // If the slot holds an object of another type, the cast exception is swallowed and the
            // new erpValue is returned.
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
            // getAppValue and setAppValue both use the slot named by the APP_NAME config entry, so
            // they meet only while that entry is unchanged.
            return getErpValue(xmlTools.getConfigValue("APP_NAME"));
        }
        public static void setAppValue(erpValue my)
        {
            AppDomain.CurrentDomain.SetData(xmlTools.getConfigValue("APP_NAME"), my);
        }
        /// <summary>
        /// 获取系统参数配置
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        public static string get_Sys_info(string dbname, string cid)
        {
            // Single quotes in cid are doubled so it stays one SQL string literal, and a null cid
            // is queried as an empty string.
            return help_sql.GetValue(dbname, "select cvalue from sys_info where cid='" + (cid ?? "").Replace("'", "''") + "'");
            
        }
    }
}
