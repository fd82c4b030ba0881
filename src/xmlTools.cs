/*
 * Reads and writes flat settings kept as child elements of the evmeto root in XML files in the
 * application's base directory, ver.xml for the version and config.xml for the rest. Names match
 * case-insensitively and the first match wins. getClientCode joins five settings with semicolons
 * and passes them to DES.EncryptDES; setClinetCode splits DES.DecryptDES output the same way and
 * writes each part back.
 */
using System;
using System.Xml;
namespace dbhelp
{
   public static class xmlTools
    {
       /// <summary>
       /// Returns the first match's text, or an empty string when none matches, so a missing
       /// setting looks the same as an empty one.
       /// </summary>
       private static string Read(XmlNodeList xn,string pname)
       {
           foreach (XmlNode xn1 in xn)
           {

               if (xn1.Name.ToLower() == pname.ToLower())
               {
                   return xn1.InnerText;
               }
           }
           return "";
       }

       public static string getVerValue()
       {

          
               // Any failure, such as a missing file or a missing evmeto root, gives an empty
               // string.
               try
               {
                   string strPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                   XmlDocument doc = new XmlDocument();
                   // With no resolver, the loader does not fetch external resources the file
                   // refers to.
                   doc.XmlResolver = null;
                   doc.Load(strPath + "ver.xml");
                   XmlNode node = doc.SelectSingleNode("evmeto");
                   XmlNodeList xn = node.ChildNodes;
                   return Read(xn,"BY_VER");
               }
               catch (Exception)
               {
                   return "";
               }
       }
       /// <summary>
       /// 获取配置值
       /// </summary>
       public static string getConfigValue(string pname)
       {
           // Nothing is caught here: a missing file throws, and a missing root makes node null and
           // throws on ChildNodes.
           string strPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
           XmlDocument doc = new XmlDocument();
           doc.XmlResolver = null;
           doc.Load(strPath + "config.xml");
           XmlNode node = doc.SelectSingleNode("evmeto");
           XmlNodeList xn = node.ChildNodes;
           return Read(xn, pname);
       }
       /// <summary>
       /// 写配置文件
       /// </summary>
       /// <param name="pname">字段</param>
       /// <param name="pvalue">值</param>
       public static void setConfigValue(string pname,string pvalue)
       {
           // The file is saved even when no element has that name, because Write only changes
           // existing elements and never adds one.
           string strPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
           XmlDocument doc = new XmlDocument();
           doc.XmlResolver = null;
           doc.Load(strPath + "config.xml");
           XmlNode node = doc.SelectSingleNode("evmeto");
           XmlNodeList xn = node.ChildNodes;
            Write(xn, pname,pvalue);
            doc.Save(strPath + "config.xml");
       }
       private static void Write(XmlNodeList xnlist, string pname,string pvalue)
       {
           foreach (XmlNode xn1 in xnlist)
           {

               if (xn1.Name.ToLower() == pname.ToLower())
               {
                   xn1.InnerText = pvalue;
                   break;
               }
           }
       }
       /// <summary>
       /// 获取当前路径
       /// </summary>
       public static string getStarPath()
       {
           return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
       }
       public static string getClientCode()
       {
           string str = "";
           string APP_NAME = getConfigValue("APP_NAME");
           string BY_SERVER = getConfigValue("BY_SERVER");
           string BY_DBNAME = getConfigValue("BY_DBNAME");
           string BY_UID = getConfigValue("BY_UID");
           string BY_CODE = getConfigValue("BY_CODE");
           str = APP_NAME + ";" + BY_SERVER + ";" + BY_DBNAME + ";" + BY_UID + ";" + BY_CODE + ";";
           // Order is APP_NAME, BY_SERVER, BY_DBNAME, BY_UID, BY_CODE, each followed by a
           // semicolon.
           return DES.EncryptDES(str);
       }
       /// <summary>
       /// 设置客户端数据
       /// </summary>
       public static void setClinetCode(string client_code)
       {
           // Needs at least five semicolon-separated fields; fewer throws
           // IndexOutOfRangeException, which is rethrown. Each of the six writes loads and saves
           // config.xml again, and CLIENT_CODE keeps the code as passed in.
           try
           {
               string tmpClient = DES.DecryptDES(client_code);
               string[] arr = tmpClient.Split(';');
               string APP_NAME = arr[0];
               string BY_SERVER = arr[1];
               string BY_DBNAME = arr[2];
               string BY_UID = arr[3];
               string BY_CODE = arr[4];
               setConfigValue("APP_NAME", APP_NAME);
               setConfigValue("BY_SERVER", BY_SERVER);
               setConfigValue("BY_DBNAME", BY_DBNAME);
               setConfigValue("BY_UID", BY_UID);
               setConfigValue("BY_CODE", BY_CODE);
               setConfigValue("CLIENT_CODE", client_code);
           }
           catch (Exception ex)
           {
               throw ex;
           }
       }
    }
}
