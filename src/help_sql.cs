/*
 * Static helpers run SQL against SQL Server through the sql class. Each overload family builds a
 * sql instance for the default or a named database and hands it to one core overload, which does
 * the work and usually calls free on the instance before returning. Connection settings come from
 * xmlTools.getConfigValue, and the stored password, and in one property the server name, go
 * through DES.DecryptDES first. The transaction helpers run a list of statements on one connection
 * and report failure as a returned message instead of throwing. Alongside sit an HTTP page reader,
 * DES string encryption with a fixed IV, tolerant type conversions that fall back to defaults, and
 * WMI lookups that join CPU, disk and network adapter values into one ID string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace dbhelp
{
    /// <summary>
    /// dbhelp的扩展静态函数类
    /// </summary>
    public static class help_sql
    {
        /// <summary>
        /// 连接的数据库名字
        /// </summary>
        public static string _SysDbName
        {
            get
            {
                // Configuration is read again on every access with nothing cached, so a changed
                // setting is seen on the next get; the value is returned exactly as stored.
                string _db = xmlTools.getConfigValue("BY_DBNAME");
                return _db;
            }
        }
        /// <summary>
        /// 连接的服务器
        /// </summary>
        public static string _dbServerName
        {
            get
            {
                string _db = xmlTools.getConfigValue("BY_SERVER");
                // DecryptDES returns its input unchanged when the value is not valid Base64 or
                // fails to decrypt, so a value that does not decrypt comes back exactly as stored.
                return DES.DecryptDES(_db);
            }
        }
        /// <summary>
        /// 执行SQL语句。返回影响的行数(-1表示出错)
        /// </summary>
        /// <param name="strSql">sql语句</param>
        /// <param name="db">实例参数:dbhelp中的sql</param>
        /// <returns>返回执行影响的行数(-1表示出错)</returns>
        public static int ExceSql(string strSql, sql db)
        {
            // The result is captured before free is called, so the caller still gets the row count
            // (-1 on error, per the summary) after the instance has been handed to free.
            int i = db.ExecSql(strSql);
            db.free();
            return i;
        }
        /// <summary>
        /// 执行SQL语句。返回影响的行数(-1表示出错),自定义超时
        /// </summary>
        /// <param name="strSql">sql语句</param>
        /// <param name="db">实例参数:dbhelp中的sql</param>
        /// <param name="iTimeOut">超时时间，以秒为单位</param>
        /// <returns>返回执行影响的行数(-1表示出错)</returns>
        public static int ExceSql(string strSql, sql db, int iTimeOut)
        {
            // The timeout is passed through to ExecSql unchanged and is in seconds, not
            // milliseconds.
            int i = db.ExecSql(strSql, iTimeOut);
            db.free();
            return i;
        }

        /// <summary>
        /// 执行SQL语句。返回影响的行数(-1表示出错),缺省连接
        /// </summary>
        /// <param name="strSql">sql语句</param>
        /// <returns>返回执行影响的行数(-1表示出错)</returns>
        public static int ExceSql(string strSql)
        {
            // Each call builds its own sql instance, and the core overload calls free on it, so
            // nothing carries over between calls.
            return ExceSql(strSql, new sql());
        }
        /// <summary>
        /// 执行SQL语句。返回影响的行数(-1表示出错)，自定义超时
        /// </summary>
        /// <param name="strSql">sql语句</param>
        /// <param name="itimeOut">超时时间，以秒为单位</param>
        /// <returns>返回执行影响的行数(-1表示出错)</returns>
        public static int ExceSql(string strSql, int itimeOut)
        {
            return ExceSql(strSql, new sql(),itimeOut);
        }
        /// <summary>
        /// 执行SQL语句。返回影响的行数(-1表示出错),连接a数据库
        /// </summary>
        /// <param name="dbname">数据</param>
        /// <param name="strSql">sql语句</param>
        /// <returns>返回执行影响的行数(-1表示出错)</returns>
        public static int ExceSql(string dbname,string strSql)
        {
            // The database name comes first here, while the core overload takes the statement
            // first; a call with two strings always binds to this overload, never to a
            // default-connection call.
            return ExceSql(strSql, new sql(dbname));
        }
        /// <summary>
        ///  执行SQL语句。返回影响的行数(-1表示出错),连接a数据库,自定义超时
        /// </summary>
        /// <param name="dbname">连接的数据库名</param>
        /// <param name="strSql">sql语句</param>
        /// <param name="itimeOut">超时时间，以秒为单位</param>
        /// <returns>返回执行影响的行数(-1表示出错)</returns>
        public static int ExceSql(string dbname, string strSql,int itimeOut)
        {
            // A call of (string, string, int) lands here, while (string, int) goes to the
            // default-connection overload above.
            return ExceSql(strSql, new sql(dbname), itimeOut);
        }


        /// <summary>
        /// 执行SQL语句。返回影响的行数,带参SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="db"></param>
        /// <param name="pram"></param>
        /// <returns></returns>
        public static int ExceSql_Param(string sql, sql db,params SqlParameter[] pram)
        {
            // row is returned only on success; any exception leaves the method before the return.
            int row = 0;
            // This path does not call free on db; it manages the connection itself, and finally
            // closes it on every exit.
            SqlConnection myconn = db.GetConnection();
            try
            {
                // An already open connection is closed and reopened, so the command always starts
                // on a freshly opened connection.
                if (myconn.State == System.Data.ConnectionState.Open)
                {
                    myconn.Close();
                }
                myconn.Open();
                SqlCommand cmd = new SqlCommand(sql, myconn);
                // Each parameter is copied into a new SqlParameter with only its type, name and
                // value. A SqlParameter can belong to only one collection, so copying lets the
                // caller reuse the same array. Direction, size, precision and scale are not
                // copied, so those keep their defaults here. An empty array runs the statement
                // with no parameters.
                for (int i = 0; i < pram.Length; i++)
                {
                    SqlParameter p = new SqlParameter();
                    p.SqlDbType = pram[i].SqlDbType;
                    p.ParameterName = pram[i].ParameterName;
                    p.Value = pram[i].Value;
                    cmd.Parameters.Add(p);
                }
                // ExecuteNonQuery gives the affected row count, or -1 when the statement does not
                // report counts, for example under SET NOCOUNT ON.
                row = cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught here; the connection is closed and the error goes on
                // to the caller, and the finally block's second Close has no further effect on a
                // closed connection.
                myconn.Close();
                throw (ex);
            }
            finally
            {
                myconn.Close();
            }
            return row;
        }
        /// <summary>
        /// 执行SQL语句。返回影响的行数,默认连接，带参SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="pram"></param>
        /// <returns></returns>
        public static int ExceSql_Param(string sql,params SqlParameter[] pram)
        {
            // A default sql instance is built per call; the parameter array is forwarded as is.
            return ExceSql_Param(sql, new sql(), pram);
        }
        /// <summary>
        /// 执行SQL语句。返回影响的行数,连接a数据库,带参SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbname"></param>
        /// <param name="pram"></param>
        /// <returns></returns>
        public static int ExceSql_Param(string sql,string dbname, params SqlParameter[] pram)
        {
            // The order here is statement first, then database name, which is the reverse of
            // ExceSql(dbname, strSql); two strings before the parameters always bind to this
            // overload.
            return ExceSql_Param(sql, new sql(dbname),pram);
        }

        /// <summary>
        /// 是否有数据返回
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="db">dbhelp sql实例参数</param>
        /// <returns>是否有数据返回</returns>
        public static bool IsHasnRow(string sql, sql db)
        {
            // The answer from IsHasRows is captured before free so it survives the call to free.
            bool flag = db.IsHasRows(sql);
            db.free();
            return flag;

        }

        /// <summary>
        /// 是否有数据返回,使用默认连接。
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static bool IsHasnRow(string strSql)
        {
            // Uses the default connection with a new sql instance for this one check.
            return IsHasnRow(strSql, new sql());
        }
        /// <summary>
        /// 是否有数据返回，a数据库连接
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static bool IsHasnRow(string dbname, string strSql)
        {
            // Database name first, statement second, the same order as the other named-database
            // overloads in this group.
            return IsHasnRow(strSql, new sql(dbname));
        }

        /// <summary>
        /// 获取指定SQL语句中的值
        /// </summary>
        /// <param name="strSql">sql语句</param>
        /// <param name="db">dbhelp->sql实例</param>
        /// <returns>SQL语句中的第一个值</returns>
        public static string GetValue(string strSql, sql db)
        {
            // The using block disposes the connection on every exit path, including when the query
            // throws; this overload does not call free on db.
            using (SqlConnection sqlConn = db.GetConnection())
            {
                // The connection is opened only when it is reported Closed; if it is already open
                // it is used as is.
                if (sqlConn.State == System.Data.ConnectionState.Closed)
                {
                    sqlConn.Open();
                }
                SqlCommand _DataCommand = new SqlCommand(strSql, sqlConn);
                // CloseConnection ties the connection's lifetime to the reader, but here the using
                // block's dispose of the connection is what ends it.
                SqlDataReader rs = _DataCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                // Only the first column of the first row is read. No rows gives "", and a DBNull
                // first value also gives "" because DBNull.ToString returns an empty string.
                string strValue = "";
                if (rs.Read())
                {
                    strValue = rs[0].ToString();
                }
                return strValue;                
            }
        }
        /// <summary>
        /// 返回数据库连接指定的数值 Decimal
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static decimal GetValueDecimal(string dbname, string strSql)
        {
            // The statement's first value goes through GetValue as text, then sString.toDecimal;
            // for example a result of 12.5 arrives as "12.5", and the no-row case hands "" to
            // sString.toDecimal.
            string str = GetValue(dbname, strSql);
            return sString.toDecimal(str);
        }

        /// <summary>
        /// 返回默认数据库连接指定的数值 String
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static string GetValue(string strSql)
        {
            // Default-connection form; the result is always a string, "" when there is no row.
            return GetValue(strSql, new sql());
        }
        /// <summary>
        /// 连接a数据库,Sql语句
        /// </summary>
        /// <param name="dbname">数据库名</param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static string GetValue(string dbname, string strSql)
        {
            // Database name first; the core overload builds the reader on new sql(dbname).
            return GetValue(strSql, new sql(dbname));
        }
        /// <summary>
        /// 连接a数据库,Sql语句
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static bool GetValue_Boolen(string dbname, string strSql)
        {
            // The first value as text is turned into a bool by sString.toBoolen; the no-row case
            // hands it "".
            return sString.toBoolen(GetValue(strSql, new sql(dbname)));
        }
        /// <summary>
        /// 连接a数据库,Sql语句
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static int GetValue_Int(string dbname, string strSql)
        {
            // The first value as text is turned into an int by sString.toInt; the no-row case
            // hands it "".
            return sString.toInt(GetValue(strSql, new sql(dbname)));
        }


        /////////////////////////////////////////////////////////
        // 得到数据表
        /////////////////////////////////////////////////////////

        /// <summary>
        /// 传入db sql实例进来。调用dbhelp的函数获取datatable
        /// </summary>
        /// <param name="db">dbhelp内定义的db</param>
        /// <param name="strSql">查询SQL语句</param>
        /// <returns>datatable对象</returns>
        public static DataTable GetTable(sql db,string strSql)
        {
            // The table is taken before free is called; a DataTable is an in-memory copy, so it
            // stays usable afterwards.
            DataTable _table = db.GetDataTable(strSql);
            db.free();
            return _table;              
        }

        /// <summary>
        /// 调用dbhelp的函数获取datatable,使用默认数据库连接
        /// </summary>
        /// <param name="strSql">查询SQL语句</param>
        /// <returns>datatable对象</returns>
        public static DataTable GetTable(string strSql)
        {
            // Builds a default sql instance for this one query.
            return GetTable(new sql(),strSql);
        }
        /// <summary>
        /// 连接a数据库,返回dt
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static DataTable GetTable(string dbname, string strSql)
        {
            // Database name first, then the query, matching the other named-database overloads.
            return GetTable(new sql(dbname), strSql);
        }

        /// <summary>
        ///  传入数据查询语句，返回一个包含id的字符串List集合
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="sql">查询语句</param>
        /// <returns>字串集</returns>
        public static List<string> getIdList(sql db, string sql)
        {

            // The reader is obtained before the try, so only the work after it succeeds is covered
            // by the finally block.
            SqlDataReader mr = db.GetReader(sql);
            List<string> idList = new List<string>();
            try
            {
                // Each row adds its first column as text in reader order; duplicates are kept, and
                // a DBNull becomes "".
                while (mr.Read())
                {
                    idList.Add(mr[0].ToString());
                }
            }
            finally
            {
                // The reader is closed before free is called, on both normal and failing exit, so
                // free runs only after reading has stopped.
                mr.Close();
                db.free();
            }
            return idList;
        }

        /// <summary>
        /// 传入数据查询语句，返回一个包含id的字符串List集合
        /// </summary>
        public static List<string> getIdList(string sql)
        {           
            return getIdList(new sql(), sql);
        }
        /// <summary>
        /// 传入数据查询语句，返回一个包含id的字符串List集合
        /// </summary>
        public static List<string> getIdList(string dbname,string sql)
        {
            return getIdList(new sql(dbname), sql);
        }

         /// <summary>
        ///  得到报表数据库连接
        /// </summary>       
        /// <returns></returns>
         public static string getConStringReport(sql db)
        {
            // Reads the instance's report connection string before free is called on it.
            string constr = db._myConectionReport;
            db.free();
            return constr;
        }
         /// <summary>
        ///  得到报表数据库连接
        /// </summary>       
        /// <returns></returns>
         public static string getConStringReport()
         {
             // Builds a default sql instance just to read its report connection string.
             return getConStringReport(new sql());             
         }
         /// <summary>
         /// 指定数据库连接名,返回指定数据库连接
         /// </summary>
         /// <param name="dbname"></param>
         /// <returns></returns>
         public static string getConStringReport(string dbname)
         {

             // Builds an OLE DB style string (Provider=SQLOLEDB.1) from configuration for the
             // given catalog; only the password is decrypted, the server and user id are used
             // exactly as read.
             string m_server =  xmlTools.getConfigValue("BY_SERVER");
             string m_PWD = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
             string m_user = xmlTools.getConfigValue("BY_UID");
             // For dbname "Sales" the string carries "Initial Catalog=Sales"; Persist Security
             // Info=false is part of every string this builds.
             return "Provider=SQLOLEDB.1;Password=" + m_PWD + ";Persist Security Info=false;User ID=" + m_user + ";Initial Catalog=" + dbname + ";Data Source=" + m_server + ";";
         }

        /// <summary>
        /// Reads the instance's _myconstr before free is called, so the string is captured while
        /// the instance is still live.
        /// </summary>
        public static string getConString(sql db)
         {
             string conStr = db._myconstr;
             db.free();
             return conStr;
         }
        /// <summary>
        ///  默认数据库连接
        /// </summary>
        /// <returns></returns>
        public static string getConString()
         {

             // Builds a default sql instance just to read its connection string.
             return getConString(new sql());             
         }
        /// <summary>
        ///  指定数据库连通字符串
        /// </summary>
        /// <param name="dbname">指定数据库名称 </param>
        /// <returns></returns>
         public static string getConString(string dbname)
         {             
                // The ExecSql_Trans and ExecSql_Trans_oneSqlRun overloads that take a database
                // name open their own SqlConnection from this string.
                return getConString(new sql(dbname));             
         }

        
        //////////////////////////////////////////
        // 常用SQL语句得到
        /////////////////////////////////////////
        /// <summary>
         /// 得到sqlserver分页查询统一语句
         /// </summary>
         /// <param name="PageRows">每页记录数</param>
         /// <param name="Page">当前页</param>
         /// <param name="cWhere">查询条件</param>
         /// <param name="col_id">主键列名</param>
         /// <param name="cols">要选择的列名</param>
         /// <param name="col_order">打算按那一列进行排序</param>
         /// <param name="orderType">asc 还是desc</param>
         /// <param name="tableName">表名</param>
         /// <returns></returns>
         public static string get_PageRows_SQL(int PageRows, int Page, string cWhere, string col_id, string cols, string col_order, string orderType, string tableName)
         {
             // An empty or blank column list selects every column; a null cols or orderType
             // throws, since Trim is called on it directly.
             if (cols.Trim() == "")
             {
                 cols = "*";
             }
             if (orderType.Trim() == "")
             {
                 // The sort direction defaults to ascending when none is given.
                 orderType = "asc";
             }
             // Pages are counted from 1: with PageRows 20 and Page 3 the bounds are rownum > 40
             // and rownum <= 60, giving rows 41 to 60. cWhere goes after "where 1=1 ", so it must
             // start with a connective such as "and ...". The result also carries the rownum
             // column. Page 0 gives rownum > -20 and rownum <= 0, which is no rows.
             return "SELECT * FROM (select ROW_NUMBER() Over(order by " + col_order + " " + orderType + ") as rownum, " + cols + " from " + tableName + " where 1=1 " + cWhere + ")  ztable where rownum> " + System.Convert.ToString(PageRows * (Page - 1)) + " and rownum<=" + System.Convert.ToString(PageRows * Page);
         }

         /// <summary>
         /// 得到数据集
         /// </summary>
         /// <param name="sql"></param>
         /// <param name="db"></param>
         /// <returns></returns>
         public static DataSet getDataSet(sql db, string sql)
         {            
             // The DataSet is captured before free is called, so it is handed back after free has
             // run.
             DataSet resultData = db.GetDataSet(sql);
             db.free();
             return resultData;
         }
         /// <summary>
         /// 默认数据库，sql语句数
         /// </summary>
         /// <param name="sql"></param>
         /// <returns></returns>
         public static DataSet getDataSet(string sql)
         {
             return getDataSet(new sql(), sql);                          
         }
         /// <summary>
         /// 指定数据库名,返回数据集
         /// </summary>
         /// <param name="dbname"></param>
         /// <param name="sql"></param>
         /// <returns></returns>
         public static DataSet getDataSet(string dbname, string sql)
         {
             // Database name first, then the query.
             return getDataSet(new sql(dbname), sql);
         }

        /// <summary>
         /// 从DataTable结果集中获取符合条件的行index
         /// </summary>
         /// <param name="dt"></param>
         /// <param name="rowFilterWhere"></param>
         /// <returns></returns>
         public static int getRowIndex(DataTable dt, string rowFilterWhere)
         {
             // RowFilter uses DataColumn expression syntax, for example "id = 5"; a malformed
             // filter throws instead of returning -1.
             DataView dv = new DataView(dt);
             dv.RowFilter = rowFilterWhere;

             if (dv.Count > 0)
             {
                 // The view row is mapped back to its position in dt.Rows, so the index is valid
                 // for the table itself; the first match the view yields wins when several rows
                 // match.
                 return dt.Rows.IndexOf(dv[0].Row);
             }
             // -1 means no row matched the filter.
             return -1;
         }
        
       

        ////////////////////////////
        // 网络等操作
        ///////////////////////////////
        /// <summary>
        /// C#判断数据库服务器是否能连接的方法
        /// </summary>
        /// <param name="Timeout"></param>
        /// <returns></returns>
        public static System.Boolean TestConnection(Int32 Timeout)
        {
            string m_server = xmlTools.getConfigValue("BY_SERVER");
            string m_db = xmlTools.getConfigValue("BY_DBNAME");
            string m_PWD = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
            string m_user = xmlTools.getConfigValue("BY_UID");

            // Builds a SqlClient string from configuration with the password decrypted; Connection
            // Timeout is in seconds and limits only how long Open waits.
            string myconnstrs = @"server=" + m_server + ";database=" + m_db + ";uid=" + m_user + ";password=" + m_PWD + ";Connection Timeout=" + Timeout.ToString();

            System.Boolean returnValue = false;
            System.Data.SqlClient.SqlConnection sqlConnect = new System.Data.SqlClient.SqlConnection(myconnstrs);
            // Any exception counts as failure, so a bad setting or a refused login both give false
            // rather than an error.
            try
            {
                sqlConnect.Open();
                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            finally
            {
                // Close runs whether or not Open succeeded.
                sqlConnect.Close();
            }

            return returnValue;
        }

        /// <summary>
        /// 测试sqlserver 端口是否可以链接
        /// 使用net.Sockets.TcpClient类的Connect方法。返回bool值
        /// 判断是否尝试链接
        /// </summary>
        /// <param name="host">ip</param>
        /// <param name="port">端口</param>
        /// <param name="millisecondsTimeout">等待响应时间(毫秒)</param>
        /// <returns>布尔值</returns>
        public static bool TestConnection(string host, int port, int millisecondsTimeout)
        {
            // The check is at the TCP level only; it shows that something accepts connections on
            // the port, not that SQL Server logins work.
            System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();
            try
            {
                var ar = client.BeginConnect(host, port, null, null);
                // WaitOne's own result is not used; Connected then decides the answer, so a
                // connection that completes after the wait still yields false.
                ar.AsyncWaitHandle.WaitOne(millisecondsTimeout);
                return client.Connected;
            }
            catch (Exception ex)
            {
                // Exceptions raised while starting the connect go on to the caller, unlike the
                // timeout-based overload above, which turns them into false.
                throw ex;
            }
            finally
            {
                // The client is closed on every exit, so each test uses a fresh socket.
                client.Close();
            }
        }

        /// <summary>
        /// 测试sqlserver 端口是否可以链接
        /// 使用net.Sockets.TcpClient类的Connect方法。返回bool值
        /// 判断是否尝试链接
        /// </summary>        
        /// <param name="port">端口</param>
        /// <param name="millisecondsTimeout">等待响应时间(毫秒)</param>
        /// <returns>布尔值</returns>
        public static bool TestConnection(int port, int millisecondsTimeout)
        {
            string myserver = xmlTools.getConfigValue("BY_SERVER");
            // The server name is used exactly as read from configuration, with no decryption.
            return TestConnection(myserver, port, millisecondsTimeout);
        }

        /// <summary>
        /// 执行事务处理,在同一事务中逐条执行sql语句,出错时回滚
        /// </summary>
        /// <param name="dbname">需要连接的数据库名</param>
        /// <param name="sqlList">sql语句组</param>
        /// <returns>成功返回空串,失败返回错误信息</returns>        
        public static string ExecSql_Trans(string dbname, List<string> sqlList)
        {
            // A new SqlConnection is built from getConString(dbname), which makes and frees a sql
            // instance just to read its string.
            using (SqlConnection sqlConn = new SqlConnection(getConString(dbname)))
            {
                if (sqlConn.State == System.Data.ConnectionState.Closed)
                {
                    sqlConn.Open();
                }
                // All statements share one transaction, and a single command object is reused with
                // its CommandText replaced for each statement.
                SqlTransaction sqlTran = sqlConn.BeginTransaction();
                SqlCommand cmd = sqlConn.CreateCommand();
                cmd.Transaction = sqlTran;
                // Errors from Open or BeginTransaction happen before the try and are thrown to the
                // caller instead of being returned as text.
                string tmpStr = "";
                try
                {
                    foreach (String sql in sqlList)
                    {
                        cmd.CommandText = sql;
                        // tmpStr follows the statement being executed, so the error text names the
                        // one that failed; an empty list commits straight away and returns "".
                        tmpStr = sql;
                        cmd.ExecuteNonQuery();
                    }
                    // Success is signalled by "", so callers must compare the result with the
                    // empty string; failures are never thrown from inside the try.
                    sqlTran.Commit();
                    sqlConn.Close();
                    return "";
                }
                catch (Exception E)
                {
                    // For a list ["A", "B"] where B fails, the rollback undoes A and the message
                    // ends with "[B]" followed by the stack trace; an exception from Rollback
                    // itself goes to the caller.
                    sqlTran.Rollback();

                    return E.Message + "\r\n语句:[" + tmpStr + "]\r\n" + E.StackTrace;
                }
            }
        }
        /// <summary>
        /// 执行事务语句
        /// </summary>
        /// <param name="db">内定sql</param>
        /// <param name="sqlList"></param>
        /// <returns></returns>
        public static string ExecSql_Trans(sql db, List<string> sqlList)
        {
            // Same flow as the overload above, but on the connection from db; the using block
            // disposes it and free is not called on db.
            using (SqlConnection sqlConn = db.GetConnection())
            {
                if (sqlConn.State == System.Data.ConnectionState.Closed)
                {
                    sqlConn.Open();
                }
                // One transaction covers every statement in the list, so a failure in any of them
                // rolls back all the earlier ones.
                SqlTransaction sqlTran = sqlConn.BeginTransaction();
                SqlCommand cmd = sqlConn.CreateCommand();
                cmd.Transaction = sqlTran;
                string tmpStr = "";
                try
                {
                    foreach (String sql in sqlList)
                    {
                        cmd.CommandText = sql;
                        tmpStr = sql;
                        cmd.ExecuteNonQuery();
                    }
                    sqlTran.Commit();
                    sqlConn.Close();
                    return "";
                }
                catch (Exception E)
                {
                    sqlTran.Rollback();

                    // The returned text holds the error message, the statement that was running
                    // and the stack trace, split by CR LF.
                    return E.Message + "\r\n语句:[" + tmpStr + "]\r\n" + E.StackTrace;
                }
            }
        }
        /// <summary>
        ///  事务处理
        ///  与事务处理1类似，只是把sql语句组合并后一次执行
        /// </summary>
        /// <param name="dbname"></param>
        /// <param name="sqlList"></param>
        /// <returns></returns>
        public static string ExecSql_Trans_oneSqlRun(string dbname, List<String> sqlList)
        {
            // Same as ExecSql_Trans(dbname, ...), except that the whole list is sent in one round
            // trip.
            using (SqlConnection sqlConn = new SqlConnection(getConString(dbname)))
            {
                if (sqlConn.State == System.Data.ConnectionState.Closed)
                {
                    sqlConn.Open();
                }
                SqlTransaction sqlTran = sqlConn.BeginTransaction();
                SqlCommand cmd = sqlConn.CreateCommand();
                cmd.Transaction = sqlTran;
                string tmpStr = "";
                try
                {
                    foreach (String sql in sqlList)
                    {
                        // Each statement is followed by a space, so ["update a ...", "update b
                        // ..."] becomes one batch "update a ... update b ... "; the statements
                        // must therefore not depend on GO separators, which are not T-SQL.
                        tmpStr += sql + " ";
                    }
                    cmd.CommandText = tmpStr;
                    // One ExecuteNonQuery runs the whole batch, and the error text then shows the
                    // whole joined batch rather than a single statement.
                    cmd.ExecuteNonQuery();
                    sqlTran.Commit();
                    sqlConn.Close();
                    return "";
                }
                catch (Exception E)
                {
                    sqlTran.Rollback();

                    return E.Message + "\r\n语句:[" + tmpStr + "]\r\n" + E.StackTrace;
                }
            }
        }
        /// <summary>
        /// Same batch approach as the overload above, using the connection from db, which the using
        /// block disposes.
        /// </summary>
        public static string ExecSql_Trans_oneSqlRun(sql db, List<String> sqlList)
        {
            using (SqlConnection sqlConn = db.GetConnection())
            {
                if (sqlConn.State == System.Data.ConnectionState.Closed)
                {
                    sqlConn.Open();
                }
                SqlTransaction sqlTran = sqlConn.BeginTransaction();
                SqlCommand cmd = sqlConn.CreateCommand();
                cmd.Transaction = sqlTran;
                string tmpStr = "";
                try
                {
                    foreach (String sql in sqlList)
                    {
                        // The same space-joined batch as above; an empty list produces an empty
                        // CommandText, which fails and is reported through the returned message.
                        tmpStr += sql+" ";
                    }
                    cmd.CommandText = tmpStr;
                    cmd.ExecuteNonQuery();
                    sqlTran.Commit();
                    sqlConn.Close();
                    return "";
                }
                catch (Exception E)
                {
                    sqlTran.Rollback();

                    return E.Message + "\r\n语句:[" + tmpStr + "]\r\n" + E.StackTrace;
                }
            }
        }
    }

    /// <summary>
    /// 获取HTTP页面原始代码的辅助类
    /// </summary>
    public static class webHelp
    {
        /// <summary>
        /// 获取目标HTTP的原始代码
        /// </summary>
        /// <param name="url">目标url</param>
        /// <returns>返回原始代码</returns>
        public static string GetUrl_Info(string url)
        {
            // A malformed url throws from the Uri constructor, and a non-success HTTP status
            // throws from GetResponse; neither is caught here.
            string str = "";
            Uri uri = new Uri(url);
            HttpWebRequest hwr = (HttpWebRequest)HttpWebRequest.Create(uri);
            // The using block disposes the response, which also ends its stream.
            using (HttpWebResponse wb = (HttpWebResponse)hwr.GetResponse())
            {
                Stream resStream = wb.GetResponseStream();
                // The body is always decoded as UTF-8, whatever charset the response declares; use
                // the overload with an encoding when that differs.
                StreamReader srd = new StreamReader(resStream, System.Text.Encoding.UTF8);

                str = srd.ReadToEnd();
            }
            return str;
        }
        /// <summary>
        /// 获取目标HTTP的原始代码
        /// </summary>
        /// <param name="url">目标url</param>
        /// <param name="encoding">传入编码方式</param>
        /// <returns>返回原始代码</returns>
        public static string GetUrl_Info(string url,System.Text.Encoding encoding)
        {
            // WebRequest.Create parses the url string itself; an http or https url yields the
            // HttpWebRequest the cast needs.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "GET";
            using (HttpWebResponse myResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                // The caller's encoding decides how the bytes become text; the reader is read
                // fully before the response is disposed.
                StreamReader reader = new StreamReader(myResponse.GetResponseStream(),encoding);

                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// DES加密方式
    /// </summary>
    public static class DES
    {
        //默认密钥向量 
        private static byte[] Keys = { 0x33, 0x63, 0x37, 0x62, 0xA1, 0xA7, 0xA4, 0xBF };
        #region ========加密========
        /// <summary>
        /// 加密  
        /// </summary>
        /// <param name="encryptString"></param>
        /// <param name="encryptKey"></param>
        /// <returns></returns>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            try
            {
                // Only the first 8 characters of the key are used; a shorter key throws from
                // Substring, and a non-ASCII key gives more than 8 bytes, which DES rejects.
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block, so the output length is always a
                // multiple of 8 bytes before Base64.
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                // Any failure returns the input unchanged, so the result alone does not show
                // whether encryption took place.
                return encryptString;
            }
        }
        #endregion

        #region ========解密========
        
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="decryptString"></param>
        /// <param name="decryptKey"></param>
        /// <returns></returns>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                // The key is used whole here, so it must encode to exactly 8 bytes; a longer key
                // that EncryptDES cut down must be passed already cut to the same 8 characters.
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey);
                byte[] rgbIV = Keys;
                // Input that is not valid Base64 throws here and falls through to returning it
                // unchanged.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                // The decrypted bytes are read back as UTF-8, matching how the encrypt methods
                // encode their input.
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                // Returning the input on failure lets plain values pass through callers such as
                // the server and password lookups.
                return decryptString;
            }
        }

        #endregion




        #region ========加密========
        /// <summary>
        /// 加密  
        /// </summary>
        /// <param name="encryptString"></param>
        /// <returns></returns>
        public static string EncryptDES(string encryptString)
        {
            // Uses a built-in key, so text from this overload decrypts only with
            // DecryptDES(string) or a two-argument call given the same key.
            string encryptKey = "CHANGEME";
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                return encryptString;
            }
        }
        #endregion

        #region ========解密========
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="decryptString"></param>
        /// <returns></returns>
        public static string DecryptDES(string decryptString)
        {
            // Uses the same built-in key as EncryptDES(string); this is the overload the
            // configuration lookups above call.
            string decryptKey = "CHANGEME";
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey);
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return decryptString;
            }
        }
        #endregion
    }

    /// <summary>
    /// 类库中的一些很少出问题的类型转换方法
    /// </summary>
    public static class typeTool
    {
        /// <summary>
        /// 数据类型转换时候不会出错
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static DateTime toDateTimeOr19000101(string p)
        {
            try
            {
                // Parsing follows the current culture; a null string does not throw here but gives
                // DateTime.MinValue, not the 1900 fallback.
                return Convert.ToDateTime(p);
            }
            catch
            {
                // Any unparseable text gives 1900-01-01, parsed from a fixed ISO-style string.
                return Convert.ToDateTime("1900-01-01");
            }
        }

        /// <summary>
        /// 数据类型转换时候不会出错
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static string toDateTimeStrOrblank(string p)
        {
            try
            {
                var dt= Convert.ToDateTime(p);
                // The short date format follows the current culture; a null input gives the short
                // date of DateTime.MinValue rather than "".
                return dt.ToShortDateString();
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// 数据类型转换时候不会出错
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static string toString(object p)
        {
            try
            {
                // Single quotes are removed, so "O'Brien" becomes "OBrien"; a null p throws inside
                // the try and yields "".
                return p.ToString().Replace("'","");
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 数据库对象转Demcail类型时候不产生异常
        /// 因为有",".需要处理
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static decimal toDemcailOrZero(string p)
        {
            try
            {
                // Commas are removed before parsing, so "1,234.50" gives 1234.50; under a culture
                // that uses the comma as decimal mark, "1,5" becomes 15.
                return Convert.ToDecimal(p.Replace(",",""));
            }
            catch
            {
                // Null, empty or unparseable input gives 0, so a real zero and a failure look the
                // same.
                return 0;
            }
        }
        /// <summary>
        /// 数据库对象转Int类型时候不产生异常
        /// 因为有",".需要处理
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static int toIntOrZero(string p)
        {
            try
            {
                // Decimal text such as "12.5" fails Int32 parsing and gives 0, as does a value
                // beyond the Int32 range.
                return Convert.ToInt32(p.Replace(",",""));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 数据库对象转double类型时候不产生异常
        /// 因为有",".需要处理
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static double toDoubleOrZero(string p)
        {
            try
            {
                // Same comma stripping as the decimal form; null or bad text gives 0.
                return Convert.ToDouble(p.Replace(",", ""));
            }
            catch
            {
                return 0;
            }
        }
    }

       /// <summary>
    /// 用于获取硬件信息的静态类
    /// </summary>
    public static class HardWareInfo
    {
        /// <summary>
        /// 获取本机名
        /// </summary>
        /// <returns></returns>
        public static string GetHostName()
        {
            return System.Net.Dns.GetHostName();
        }

        /// <summary>
        /// 获取cpu序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCpuID()
        {
            try
            {
                // Reads the WMI class Win32_Processor; only the first instance is used, so on a
                // machine with several processors the later ones are ignored.
                System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_Processor");
                System.Management.ManagementObjectCollection moc = mc.GetInstances();
                // With no instances the method returns null, not ""; a missing ProcessorId value
                // throws inside the try and yields "".
                string strCpuID = null;
                foreach (System.Management.ManagementObject mo in moc)
                {
                    strCpuID = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }
                return strCpuID;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        public static string GetHardDiskID()
        {
            try
            {
                // Queries WMI for Win32_PhysicalMedia and takes the first entry's serial number,
                // trimmed of surrounding spaces.
                System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                string strHardDiskID = null;
                foreach (System.Management.ManagementObject mo in searcher.Get())
                {
                    // A null SerialNumber throws inside the try and makes the method return "";
                    // with no entries it returns null.
                    strHardDiskID = mo["SerialNumber"].ToString().Trim();
                    break;
                }
                return strHardDiskID;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 取网卡
        /// </summary>
        /// <returns></returns>
        public static string getMacString()
        {
            try
            {
                string _mac = "";

                System.Management.ManagementClass mc;
                System.Management.ManagementObjectCollection moc;

                // Reads WMI network adapter configurations and keeps only the first one that has
                // IP enabled.
                mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
                moc = mc.GetInstances();

                foreach (System.Management.ManagementObject mo in moc)
                    if ((bool)mo["IPEnabled"])
                    {
                        // The break stops after the first match, so _mac holds at most one
                        // address; the trailing space is removed by Trim, and no match gives "".
                        _mac += mo["MacAddress"].ToString() + " ";
                        break;
                    }
                // Clearing the locals only drops references before the return.
                moc = null;
                mc = null;
                return _mac.Trim();
            }
            catch (Exception)
            {
                // On any failure a fixed string is returned in place of an address.
                return ("uMnIk");
            }
        }

        /// <summary>
        /// 取登录的用户名
        /// </summary>
        /// <returns></returns>
        public static string getUserName()
        {
            return System.Environment.UserName;
        }

        /// <summary>
        /// 得到唯一硬件ID
        /// </summary>
        /// <returns></returns>
        public static string get_by_hardwardID_v1()
        {            
            // Parts are joined with "-"; a failed disk lookup gives "cpu--mac", and a null part
            // joins as empty text.
            return GetCpuID()+"-"+GetHardDiskID()+"-"+getMacString();    
        }

        /// <summary>
        /// 得到唯一硬件ID
        /// </summary>
        /// <returns></returns>
        public static string get_by_hardwardID_v2()
        {
            // Same as get_by_hardwardID_v1, with a fixed middle segment where the disk ID would
            // be.
            return GetCpuID() + "-HBSA17421201972-" + getMacString();
        }
    }
}
