/*
 * Checks a registration code by DES-decrypting it and comparing the result with the application
 * name, joined by hyphens to this machine's CPU, disk and MAC identifiers.
 */
namespace dbhelp
{
   public static class regCode
    {
       public static bool bregister(string app_name,string regCode)
       {
           bool bret = false;
           string tmpRegCode = app_name+"-"+getHardid();

           if (tmpRegCode == DES.DecryptDES(regCode, "KEY00000"))
           {
               bret = true;
           }
           return bret;
       }
       private static string getHardid()
       {
           string tmpSt = HardWareInfo.GetCpuID()+"-"+ HardWareInfo.GetHardDiskID() + "-" + HardWareInfo.getMacString();
           return tmpSt;
       }

       /// <summary>
       /// Builds the exact string that bregister expects the decrypted code to equal.
       /// </summary>
       public static string getHardInfo(string app_name)
       {
           string tmpSt = app_name + "-" + getHardid();
           return tmpSt; ;
       }

    }
}
