/*
 * Drives dbhelp end to end against the database named by help_sql._SysDbName. It prints two
 * configuration values, drops and recreates the tables, links user zhang to group sales, sales to
 * menu M01 and M01 to FrmOrder, writes one order through UserTableWriter, asks MenuAuth whether
 * zhang may open FrmOrder, and prints the orders table as JSON. The steps must run in this order:
 * each insert needs the tables created just before it, and the right check reads the rows inserted
 * before it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using dbhelp;
using dbhelp.usertable;

namespace example
{
    /// <summary>
    /// Uses dbhelp as a desktop ERP program would: settings, the system tables, a menu right for a
    /// user, and an order written and read back. It clears its tables first, so it runs again.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Console.WriteLine("APP_NAME: " + xmlTools.getConfigValue("APP_NAME"));
            Console.WriteLine("version: " + xmlTools.getVerValue());

            string db = help_sql._SysDbName;
            foreach (string table in new[] { "sys_info", "sys_classtype", "mu_menu", "mu_auth", "sys_groupuser", "orders" })
            {
                help_sql.ExceSql(db, "drop table if exists " + table);
            }
            // The start path is joined to the file name with no separator, so getStarPath must
            // return a path that already ends in one.
            help_sql.ExceSql(db, File.ReadAllText(xmlTools.getStarPath() + "schema.sql"));
            help_sql.ExceSql(db, "create table orders(id int identity(1,1) primary key, customer nvarchar(50), amount decimal(18,2), odate datetime)");

            help_sql.ExceSql_Param("insert into mu_menu(muid, pname) values(@muid, @pname)", db,
                new SqlParameter("@muid", "M01"), new SqlParameter("@pname", "FrmOrder"));
            help_sql.ExceSql_Param("insert into mu_auth(cgid, muid) values(@cgid, @muid)", db,
                new SqlParameter("@cgid", "sales"), new SqlParameter("@muid", "M01"));
            help_sql.ExceSql_Param("insert into sys_groupuser(cgid, cuser_id) values(@cgid, @uid)", db,
                new SqlParameter("@cgid", "sales"), new SqlParameter("@uid", "zhang"));

            UserTableWriter order = new UserTableWriter();
            order._tablename = "orders";
            order._col.Add(new UserColumn("customer", "ACME"));
            order._col.Add(new UserColumn("amount", UserColumn.coltype.Decimal2, false, "1,280.50"));
            order._col.Add(new UserColumn("odate", UserColumn.coltype.DateTime, false, "2026-12-14"));
            Console.WriteLine("new order id: " + order.addRecord(db));

            Console.WriteLine("zhang may open FrmOrder: " + MenuAuth.hasMenuId_pname(db, "zhang", "FrmOrder"));

            DataTable rows = help_sql.GetTable(db, "select id, customer, amount, odate from orders");
            Console.WriteLine("orders: " + JsonHelp.DataTableToJson(rows));
        }
    }
}
