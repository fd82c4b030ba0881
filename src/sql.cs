/*
 * Wraps one SqlConnection per instance, built from configuration values or from explicit
 * arguments, and runs raw SQL text through it to return a reader, DataSet, table, single string
 * value or affected-row count. Every query method closes the connection if it is open and then
 * reopens it, so calls on one instance run one at a time and a new call cuts off any reader still
 * open. GetReader leaves closing to the reader through CommandBehavior.CloseConnection; IsHasRows
 * and GetValue build on it and dispose the reader, while GetDataSet and ExecSql close in finally.
 * helpNet adds host-to-IPv4 lookup and a one-shot TCP request whose reply is read until the peer
 * closes.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;

namespace dbhelp
{
    //SQL操作库
    public class sql
    {
        //---------------------------------
        //私有属性
        //---------------------------------
        private string dbname;
        /// <summary>
        /// The single connection that every query method reuses; each constructor sets its
        /// connection string, and only free disposes it.
        /// </summary>
        private SqlConnection _myConection = new SqlConnection();
        //数据库设置属性
        public string _myConectionReport = "";
        public string _myconstr = "";
        public sql()
        {
            // Server, database and user come straight from config keys, while the stored password
            // value is passed through DES.DecryptDES before use.
            string dbserver = xmlTools.getConfigValue("BY_SERVER");
            string dbdb = xmlTools.getConfigValue("BY_DBNAME");
            string dbpwd = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
            string dbuid = xmlTools.getConfigValue("BY_UID");
            string constr = "server=" + dbserver + ";database=" + dbdb + ";uid=" + dbuid + ";password=" + dbpwd + ";";
            this._myConection.ConnectionString = constr;
            _myconstr=constr;

            _myConectionReport = "Provider=SQLOLEDB.1;Password=" + dbpwd + ";User ID=" + dbuid + ";Initial Catalog=" + dbdb + ";Data Source=" + dbserver + ";";

        }

        public sql(string server, string dbname, string uid, string pwd)
        {
            string constr = "server=" + server + ";database=" + dbname + ";uid=" + uid + ";password=" + pwd + ";";

            this._myConection.ConnectionString = constr;
            _myconstr = constr;
            _myConectionReport = "Provider=SQLOLEDB.1;Password=" + pwd + ";User ID=" + uid + ";Initial Catalog=" + dbname + ";Data Source=" + server + ";";

        }
        /// <summary>
        /// Same as the parameterless constructor except that the caller chooses the database
        /// instead of the BY_DBNAME key.
        /// </summary>
        public sql(string dbname)
        {
            string dbserver = xmlTools.getConfigValue("BY_SERVER");
            string dbpwd = DES.DecryptDES(xmlTools.getConfigValue("BY_CODE"));
            string dbuid = xmlTools.getConfigValue("BY_UID");
            string constr = "server=" + dbserver + ";database=" + dbname + ";uid=" + dbuid + ";password=" + dbpwd + ";";
            this._myConection.ConnectionString = constr;
            _myconstr = constr;
            _myConectionReport = "Provider=SQLOLEDB.1;Password=" + dbpwd + ";User ID=" + dbuid + ";Initial Catalog=" + dbname + ";Data Source=" + dbserver + ";";


        }

        /// <summary>
        /// Returns the shared connection itself, so opening or closing it from outside changes the
        /// state every other method sees.
        /// </summary>
        public SqlConnection GetConnection()
        {
            return this._myConection;
          
        }

        public SqlDataReader GetReader(string strSelect)
        {
            SqlDataReader objread;

            try
            {
                // Closing first means Open never fails on an already open connection, but any
                // reader still open from an earlier GetReader loses its connection.
                if (_myConection.State == ConnectionState.Open)
                {
                    _myConection.Close();
                }
                _myConection.Open();
                SqlCommand command = new SqlCommand(strSelect, _myConection);
                // With CloseConnection, closing or disposing the returned reader also closes
                // _myConection, so the caller must dispose the reader to release the connection.
                objread = command.ExecuteReader(CommandBehavior.CloseConnection);

            }

            catch (SqlException sqle)
            {
                // Only SqlException closes the connection before rethrowing; other exception types
                // leave it as it is.
                _myConection.Close();
                throw sqle;
            }
            return objread;
        }

        public DataSet GetDataSet(string strSelect)
        {
            if (_myConection.State == ConnectionState.Open)
            {
                _myConection.Close();
            }
            _myConection.Open();
            SqlDataAdapter da = new SqlDataAdapter(strSelect, _myConection);
            DataSet ds = new DataSet();
            try
            {
                // Fill loads every result set of the statement into the DataSet; the finally block
                // closes the connection on success and failure alike, so the result is
                // disconnected.
                da.Fill(ds);
            }
            catch (Exception er)
            {
                _myConection.Close();
                throw er;
            }
            finally
            {
                _myConection.Close();
            }

            return ds;
        }
       
        public int ExecSql(string sqlstr)
        {
            // -1 keeps the command's default timeout, because the overload applies only values
            // above -1.
            return ExecSql(sqlstr, -1);
        }
        public int ExecSql(string sqlstr,int iOutTime)
        {
            int ret = 0;
            try
            {
                if (this._myConection.State == ConnectionState.Open)
                {
                    this._myConection.Close();
                }
                this._myConection.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = sqlstr;
                cmd.Connection = this._myConection;


                // Any value of 0 or more is applied in seconds, and for SqlCommand 0 means no
                // limit; for example 120 lets the statement run two minutes.
                if (iOutTime > -1)
                {
                    cmd.CommandTimeout = iOutTime;
                }
                // ExecuteNonQuery gives the rows affected, or -1 for statements that report no
                // count, such as a SELECT.
                ret=cmd.ExecuteNonQuery();

                

            }
            catch (SqlException sqle)
            {
                this._myConection.Close();
                throw sqle;
            }
            finally
            {
                this._myConection.Close();
            }
            return ret;

        }

        public bool IsHasRows(string strSql)
        {
            // Disposing the reader here also closes the shared connection through CloseConnection.
            using (SqlDataReader thisrs = GetReader(strSql))
            {
                return thisrs.HasRows;
            }

        }
        public DataTable GetDataTable(string strSql)
        {
            // Only the first result set is returned; a statement that yields none makes Tables[0]
            // throw.
            return GetDataSet(strSql).Tables[0];
        }

        public string GetValue(string strSql)
        {
            SqlDataReader reader = GetReader(strSql);
            string str = "";
            // Reads only column 0 of the first row; no rows gives "", and a database NULL also
            // gives "", so the two cases look the same.
            if (reader.Read())
            {
                str = reader[0].ToString();
            }
            // Disposing the reader closes the shared connection as well.
            reader.Dispose();
            return str;
        }

     
        /// <summary>
        /// 释放资源
        /// </summary>
        public void free()
        {
            // Ends the shared connection's lifetime; the constructors are the only place its
            // connection string is set.
            _myConection.Dispose();
        }



    }
    public static class helpNet
    {
        /// <summary>
        /// 返回主机名对应的IPv4地址
        /// </summary>
        public static string getIPaddress(string hostname)
        {
            try
            {
                // Literal addresses skip DNS and come back unchanged, including IPv6 literals,
                // since isIpAddress accepts both families.
                if (isIpAddress(hostname))
                {
                    return hostname;
                }
                System.Net.IPHostEntry myEntry=System.Net.Dns.GetHostEntry(hostname);
                // Returns the first InterNetwork (IPv4) entry in DNS order; a host with only IPv6
                // addresses, or a failed lookup, gives "".
                for (int i = 0; i < myEntry.AddressList.Length; i++)
                {
                    if (myEntry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return myEntry.AddressList[i].ToString();
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }


        /// <summary>
        /// 验证是否为正常的IP地址
        /// </summary>
        public static bool isIpAddress(string ipaddress)
        {
            System.Net.IPAddress ip;
            //如果是正确的IP地址格式则返回true,否则false
            if (System.Net.IPAddress.TryParse(ipaddress, out ip))
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
        /// <summary>
        /// 客户端发送一个请求
        /// </summary>
        public static string getSocketRequest(string serverIp, int _Port, string CMD)
        {
            System.Net.Sockets.Socket clientSock = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            // SendTimeout is measured in milliseconds, so this is 6 ms.
            clientSock.SendTimeout = 6;
            // Parse runs outside the try block, so an invalid serverIp throws to the caller, while
            // connect, send and receive errors return "".
            System.Net.IPAddress ipa = System.Net.IPAddress.Parse(serverIp);
            System.Net.IPEndPoint ipe = new System.Net.IPEndPoint(ipa, _Port);
            try
            {
                clientSock.SendTimeout = 6;
                clientSock.Connect(ipe);
                // The command goes out as UTF-8 with no length prefix or terminator, so the
                // exchange ends only when the server closes the connection.
                byte[] buff = System.Text.Encoding.UTF8.GetBytes(CMD);
                clientSock.Send(buff);
                //接收数据
                string recvstr = recvmsgs(clientSock);
                //关闭Socket对象
                clientSock.Close();
                return recvstr;
            }
            catch (Exception ex)
            {
                clientSock.Close();
                return "";
            }
        }
        /// <summary>
        /// 接受请求返回信息
        /// </summary>
        private static string recvmsgs(System.Net.Sockets.Socket client)
        {
            string strMsg = "";
            try
            {
                //2.数组存储接收到的数据
                byte[] buff = new byte[1024 * 1024];
                //3.调用Receive方法,直到服务器关闭连接,累计实际接收到的字节数
                int len = 0;
                int n;
                // Each Receive fills the space left after len, and the loop stops when Receive
                // returns 0 because the peer closed; a reply that fills all 1,048,576 bytes asks
                // for zero more bytes and stops there, cut off.
                while ((n = client.Receive(buff, len, buff.Length - len, System.Net.Sockets.SocketFlags.None)) > 0)
                {
                    len += n;
                }
                //4.解析数据
                //将数据转化成字符串类型
                strMsg = System.Text.Encoding.UTF8.GetString(buff, 0, len);
            }
            catch (Exception ex)
            {

            }

            // Decoding happens only after the loop ends, so an exception discards any bytes
            // already received and "" is returned.
            return strMsg;

        }
    }
}
