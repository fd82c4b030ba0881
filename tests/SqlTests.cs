/*
 * Runs help_sql, UserTableWriter, MenuAuth and the settings readers against the database named by
 * the config file, through the shared goods table and the library's own tables. SqlFixture
 * rebuilds those tables once for the class, and each test using goods empties it first, so
 * expected counts assume nothing else writes to it. Db is the library's system database name,
 * passed to the overloads that take a database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using dbhelp.usertable;
using Xunit;

namespace dbhelp.Tests
{
    /// <summary>
    /// Creates the library's tables from schema.sql, and a goods table, on the SQL Server that
    /// config.xml names (the stand-in under stubs/sqlserver when the README's command runs).
    /// </summary>
    public class SqlFixture
    {
        public SqlFixture()
        {
            // Tables are dropped first so schema.sql can create them again after an earlier run;
            // xUnit builds this fixture once for the SqlTests class.
            foreach (string table in new[] { "sys_info", "sys_classtype", "mu_menu", "mu_auth", "sys_groupuser", "goods" })
            {
                help_sql.ExceSql("drop table if exists " + table);
            }
            // schema.sql is read from the start path and sent as one batch.
            help_sql.ExceSql(File.ReadAllText(xmlTools.getStarPath() + "schema.sql"));
            help_sql.ExceSql("create table goods(id int identity(1,1) primary key, name nvarchar(50), price decimal(18,2), made datetime, active bit, qty int, rate decimal(28,8))");
        }
    }

    public class SqlTests : IClassFixture<SqlFixture>
    {
        private static string Db
        {
            get { return help_sql._SysDbName; }
        }

        private static void ClearGoods()
        {
            help_sql.ExceSql("delete from goods");
        }

        [Fact]
        public void ExecuteAndReadBack()
        {
            ClearGoods();
            // ExceSql returns the affected row count, both with the default database and with a
            // name and timeout.
            Assert.Equal(1, help_sql.ExceSql("insert into goods(name, price, qty) values('pen', 1.5, 3)"));
            Assert.Equal(1, help_sql.ExceSql(Db, "insert into goods(name, price, qty) values('ink', 2.25, 4)", 30));
            // GetValue returns the first value as text and an empty string when no row comes back;
            // GetValue_Boolen is true for a count of 2.
            Assert.Equal("2", help_sql.GetValue("select count(*) from goods"));
            Assert.Equal(7, help_sql.GetValue_Int(Db, "select sum(qty) from goods"));
            Assert.Equal(2.25m, help_sql.GetValueDecimal(Db, "select price from goods where name='ink'"));
            Assert.True(help_sql.GetValue_Boolen(Db, "select count(*) from goods"));
            Assert.Equal("", help_sql.GetValue(Db, "select name from goods where 1=0"));
            Assert.True(help_sql.IsHasnRow("select * from goods where name='pen'"));
            Assert.False(help_sql.IsHasnRow(Db, "select * from goods where name='nib'"));

            DataTable dt = help_sql.GetTable(Db, "select name, qty from goods order by name");
            Assert.Equal("[{\"name\":\"ink\",\"qty\":\"4\"},{\"name\":\"pen\",\"qty\":\"3\"}]", JsonHelp.DataTableToJson(dt));
            // Ordered by name, pen is at index 1, and the default view still holds both rows after
            // the lookup.
            Assert.Equal(1, help_sql.getRowIndex(dt, "name='pen'"));
            Assert.Equal(2, dt.DefaultView.Count);
            Assert.Equal(new List<string> { "ink", "pen" }, help_sql.getIdList(Db, "select name from goods order by name"));
            // Two statements in one batch give two tables in the DataSet.
            DataSet ds = help_sql.getDataSet(Db, "select name from goods; select qty from goods");
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal(2, ds.Tables[1].Rows.Count);
            Assert.Equal(2, help_sql.ExceSql("update goods set qty = 0"));
            // Server errors are not caught but reach the caller as SqlException.
            Assert.Throws<SqlException>(() => help_sql.ExceSql("insert into nosuch values(1)"));
        }

        [Fact]
        public void ParametersOfEachType()
        {
            ClearGoods();
            int n = help_sql.ExceSql_Param("insert into goods(name, price, made, qty) values(@name, @price, @made, @qty)", Db,
                new SqlParameter("@name", "笔 'quoted'"), new SqlParameter("@price", 12.5m),
                new SqlParameter("@made", new DateTime(2024, 3, 5, 14, 30, 0)), new SqlParameter("@qty", SqlDbType.Int) { Value = 9 });
            Assert.Equal(1, n);
            DataTable dt = help_sql.GetTable("select name, price, made, qty from goods");
            Assert.Equal("笔 'quoted'", dt.Rows[0]["name"]);
            Assert.Equal(12.5m, sString.toDecimal(dt.Rows[0]["price"]));
            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), Convert.ToDateTime(dt.Rows[0]["made"]));
            Assert.Equal("9", dt.Rows[0]["qty"].ToString());
            // Comparing with a NULL parameter matches no row under SQL null rules, so nothing is
            // deleted.
            Assert.Equal(0, help_sql.ExceSql_Param("delete from goods where name = @name", new SqlParameter("@name", DBNull.Value)));
        }

        [Fact]
        public void TransactionCommitsOrLeavesNothing()
        {
            ClearGoods();
            // An empty string means every statement ran and was committed.
            Assert.Equal("", help_sql.ExecSql_Trans(Db, new List<string> { "insert into goods(name) values('a')", "insert into goods(name) values('b')" }));
            Assert.Equal("2", help_sql.GetValue("select count(*) from goods"));

            // When one statement fails, the result holds the error and, after the statement
            // marker, the failing text, and the earlier insert of c is rolled back, leaving the
            // count at 2.
            string err = help_sql.ExecSql_Trans(new sql(), new List<string> { "insert into goods(name) values('c')", "insert into nosuch(name) values('d')" });
            Assert.Contains("nosuch", err);
            Assert.Contains("语句:[insert into nosuch(name) values('d')]", err);
            Assert.Equal("2", help_sql.GetValue("select count(*) from goods"));

            // ExecSql_Trans_oneSqlRun likewise leaves nothing behind when a statement fails.
            err = help_sql.ExecSql_Trans_oneSqlRun(Db, new List<string> { "insert into goods(name) values('e')", "insert into nosuch(name) values('f')" });
            Assert.Contains("nosuch", err);
            Assert.Equal("2", help_sql.GetValue("select count(*) from goods"));
        }

        [Fact]
        public void UserTableWriterAddsAndUpdates()
        {
            ClearGoods();
            UserTableWriter w = new UserTableWriter();
            w._tablename = "goods";
            // Values come as text: the single quote in the name is stored as a double quote, the
            // price loses its thousands separator, made keeps only the date, and qty x with true
            // as the third argument is stored as NULL.
            w._col.Add(new UserColumn("name", "pen's"));
            w._col.Add(new UserColumn("price", UserColumn.coltype.Decimal2, false, "1,234.5"));
            w._col.Add(new UserColumn("made", UserColumn.coltype.DateTime, true, "2024-03-05 10:00"));
            w._col.Add(new UserColumn("active", UserColumn.coltype.Bit, false, "True"));
            w._col.Add(new UserColumn("qty", UserColumn.coltype.Int, true, "x"));
            // Decimal8 rounds to eight places, so 1234.123456789 is stored as 1234.12345679.
            w._col.Add(new UserColumn("rate", UserColumn.coltype.Decimal8, false, "1,234.123456789"));
            // addRecord returns the new identity value as text.
            string id = w.addRecord(Db);
            Assert.NotEqual("", id);
            DataTable dt = help_sql.GetTable("select * from goods where id=" + id);
            Assert.Equal("pen\"s", dt.Rows[0]["name"]);
            Assert.Equal(1234.5m, sString.toDecimal(dt.Rows[0]["price"]));
            Assert.Equal(new DateTime(2024, 3, 5), Convert.ToDateTime(dt.Rows[0]["made"]));
            Assert.True(sString.toBoolen(dt.Rows[0]["active"].ToString()));
            Assert.Equal(DBNull.Value, dt.Rows[0]["qty"]);
            Assert.Equal(1234.12345679m, sString.toDecimal(dt.Rows[0]["rate"]));

            UserTableWriter fixedId = new UserTableWriter();
            fixedId._tablename = "goods";
            fixedId._col.Add(new UserColumn("id", UserColumn.coltype.Int, false, "500"));
            fixedId._col.Add(new UserColumn("name", "ink"));
            // Decimal7 rounds to seven places, 2000.123456789 becoming 2000.1234568.
            fixedId._col.Add(new UserColumn("rate", UserColumn.coltype.Decimal7, false, "2,000.123456789"));
            // addRecord_IDENTITY_on inserts the given id into the identity column and returns an
            // empty string on success; repeating it with id 500 breaks the primary key and returns
            // a message instead of throwing.
            Assert.Equal("", fixedId.addRecord_IDENTITY_on(Db));
            Assert.Equal("ink", help_sql.GetValue("select name from goods where id=500"));
            Assert.Equal(2000.1234568m, help_sql.GetValueDecimal(Db, "select rate from goods where id=500"));
            Assert.NotEqual("", fixedId.addRecord_IDENTITY_on(Db));

            UserTableWriter up = new UserTableWriter();
            up._tablename = "goods";
            up._col.Add(new UserColumn("active", UserColumn.coltype.Bit, false, "0"));
            // An empty value with true as the third argument sets price to NULL, which GetValue
            // reads as an empty string.
            up._col.Add(new UserColumn("price", UserColumn.coltype.Decimal4, true, ""));
            // _where limits the update, so the row added first keeps active at 1.
            up._where = "id=500";
            Assert.Equal("", up.updateRecord(Db));
            Assert.Equal("False", help_sql.GetValue_Boolen(Db, "select active from goods where id=500").ToString());
            Assert.Equal("", help_sql.GetValue("select price from goods where id=500"));
            Assert.Equal("1", help_sql.GetValue("select active from goods where id=" + id));
            // With no columns, updateRecord and addRecord each return a fixed message.
            Assert.Equal("修改列为空.", new UserTableWriter { _tablename = "goods" }.updateRecord(Db));
            Assert.Equal("插入列有误", new UserTableWriter { _tablename = "goods" }.addRecord(Db));
        }

        [Fact]
        public void PageRows()
        {
            ClearGoods();
            foreach (string name in new[] { "a", "b", "c", "d", "e" })
            {
                // Five rows a to e all have qty 1, so the extra condition keeps every one.
                help_sql.ExceSql("insert into goods(name, qty) values('" + name + "', 1)");
            }
            // Page 2 at 2 rows each, ordered by name descending (e, d, c, b, a), gives row numbers
            // 3 and 4, c and b, with rownum as the first column.
            DataTable page = help_sql.GetTable(help_sql.get_PageRows_SQL(2, 2, " and qty=1", "id", "name", "name", "desc", "goods"));
            Assert.Equal("[{\"rownum\":\"3\",\"name\":\"c\"},{\"rownum\":\"4\",\"name\":\"b\"}]", JsonHelp.DataTableToJson(page));
        }

        [Fact]
        public void MenuRights()
        {
            // Several statements go in one batch without separators; user u1 belongs to group g1,
            // which holds only menu m1.
            help_sql.ExceSql("delete from mu_menu delete from mu_auth delete from sys_groupuser");
            help_sql.ExceSql("insert into mu_menu(muid, pname) values('m1', 'FrmOrder') insert into mu_menu(muid, pname) values('m2', 'FrmPay')");
            help_sql.ExceSql("insert into sys_groupuser(cgid, cuser_id) values('g1', 'u1') insert into mu_auth(cgid, muid) values('g1', 'm1')");
            Assert.True(MenuAuth.hasMenuId(Db, "u1", "m1"));
            Assert.False(MenuAuth.hasMenuId(Db, "u1", "m2"));
            Assert.False(MenuAuth.hasMenuId(Db, "u2", "m1"));
            // hasMenuId_pname finds the menu by form name, and the quoted text must not match
            // every row.
            Assert.True(MenuAuth.hasMenuId_pname(Db, "u1", "FrmOrder"));
            Assert.False(MenuAuth.hasMenuId_pname(Db, "u1", "FrmPay"));
            Assert.False(MenuAuth.hasMenuId_pname(Db, "u1", "x' or '1'='1"));
            // getMenuId_pname returns the menu id for a form name even though u1 holds no right to
            // FrmPay.
            Assert.Equal("m2", MenuAuth.getMenuId_pname(Db, "u1", "FrmPay"));
        }

        [Fact]
        public void SystemSettings()
        {
            help_sql.ExceSql("delete from sys_info delete from sys_classtype");
            help_sql.ExceSql("insert into sys_info(cid, cvalue) values('company', 'ACME') insert into sys_classtype(iid, cvalue) values('goods', '222   ')");
            Assert.Equal("ACME", bySettings.get_Sys_info(Db, "company"));
            // A key with a quote gives an empty string; getClassCodeDefine trims the stored
            // trailing spaces, so its result feeds straight into getClassCodeGrade, where 0101 is
            // grade 2.
            Assert.Equal("", bySettings.get_Sys_info(Db, "x'"));
            Assert.Equal("222", helpClassCode.getClassCodeDefine(Db, "goods"));
            Assert.Equal(2, helpClassCode.getClassCodeGrade("0101", helpClassCode.getClassCodeDefine(Db, "goods")));
        }

        [Fact]
        public void ConnectionTests()
        {
            // Each overload must reach the configured server, and a port with nothing listening
            // must give false rather than throw.
            Assert.True(help_sql.TestConnection(5));
            Assert.True(help_sql.TestConnection(1433, 2000));
            Assert.False(help_sql.TestConnection("127.0.0.1", NetTests.FreePort(), 500));
            // getConString joins server, database, uid and the decrypted password, each ending in
            // a semicolon; getConStringReport puts the given database in as Initial Catalog.
            Assert.Equal("server=127.0.0.1;database=erp;uid=" + xmlTools.getConfigValue("BY_UID") + ";password=" + DES.DecryptDES(xmlTools.getConfigValue("BY_CODE")) + ";", help_sql.getConString());
            Assert.Contains("Initial Catalog=other;", help_sql.getConStringReport("other"));
            using (var backup = new ConfigBackup())
            {
                // A server value in host,port form pointing at a closed port makes the configured
                // connection test fail; the backup restores the real server afterwards.
                xmlTools.setConfigValue("BY_SERVER", "127.0.0.1," + NetTests.FreePort());
                Assert.False(help_sql.TestConnection(2));
            }
        }
    }
}
