/*
 * Carries one user's session values as a mutable holder, such as ids, names, database names,
 * grade, year and login time. Each property only reads or writes its private backing field, with
 * no checks, and DbName gives a read-only view of the user database name. Unset strings stay
 * empty, numbers stay zero, and the three management flags default to "N".
 */
using System;

namespace dbhelp
{
    public class erpValue
    {
        private string uid = "";
        public string UserId
     {
         get { return uid; }
         set { uid = value; }
     }
        private string uname = "";
        public string _uname
     {
         get { return uname; }
         set { uname = value; }
     }
        private string dbname_user = "";
        public string _dbname_user
     {
         get { return dbname_user; }
         set { dbname_user = value; }
     }
        private string dbname_sys = "";
        public string _dbname_sys
     {
         get { return dbname_sys; }
         set { dbname_sys = value; }
     }

        private string acc_id = "";
        public string AccountId
     {
         get { return acc_id; }
         set { acc_id = value; }
     }
        private int grade = 0;
        public int Grade
     {
         get { return grade; }
         set { grade = value; }
     }
        private string depid = "";
        public string DepartmentId
     {
         get { return depid; }
         set { depid = value; }
     }

        private string depName = "";
        public string _cDepName
     {
         get { return depName; }
         set { depName = value; }
     }
        private string sysid = "";
        public string SystemId
     {
         get { return sysid; }
         set { sysid = value; }
     }
        private string sysname = "";
        public string _SysName_AppName
     {
         get { return sysname; }
         set { sysname = value; }
     }
        private int icount = 0;
        public int _iCount
     {
         get { return icount; }
         set { icount = value; }
     }
        /// <summary>
        /// The default year is a fixed number, not taken from the clock, so callers must set it
        /// when they need any other year.
        /// </summary>
        private int iyear = 2017;
        public int _iyear
     {
         get { return iyear; }
         set { iyear = value; }
     }
        /// <summary>
        /// Captured once in local time when the instance is created, so it holds the construction
        /// time unless it is assigned later.
        /// </summary>
        private DateTime dloginDate = DateTime.Now;
        public DateTime _dloginDate
     {
         get { return dloginDate; }
         set { dloginDate = value; }
     }
        /// <summary>
        /// Has no setter and returns the same field as _dbname_user, so assigning that property
        /// also changes what this one returns.
        /// </summary>
        public string DbName
     {
         get { return  dbname_user; }
     }
        private string _u8db = "";
        public string _db_otherApp
     {
         get { return _u8db; }
         set { _u8db = value; }
     }
        public string CustomerManaged = "N";//客户是否归业务员管
        public string SupplierManaged = "N";//供应商是否归业务员管
        public string DeveloperManaged = "N";//仓库是否归业务员管

        public bool _b3fangUser = false;//是否为税控登陆
        public c_value_Text  _keyValue=new c_value_Text();

        public string _ckhcid = ""; //商业系统客户分类
        public string SupplierId = "";  //商业系统供应商商分类


    }
}
