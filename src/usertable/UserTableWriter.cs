/*
 * Turns a list of typed column values into SQL Server insert and update text and runs it through
 * help_sql. A caller sets _tablename, fills _col in the column order wanted, optionally sets
 * _where, then calls one of the public methods. Each value is rendered by a converter picked from
 * its coltype: quoted text, parsed numbers, Convert(Decimal(p,s),...) expressions, dates, bits, or
 * raw text, with blank or unparsable input becoming NULL only where the column's _bNull allows.
 * addRecord also selects @@IDENTITY, addRecord_IDENTITY_on brackets the insert with
 * IDENTITY_INSERT ON and OFF, and get_updateSql and getInsertSql only return text.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Data;
using System.Data.SqlClient;


namespace dbhelp.usertable
{
    public class UserTableWriter
    {
        /// <summary>
        /// Put verbatim after insert into and update, and into both IDENTITY_INSERT statements.
        /// </summary>
        public string _tablename;
        /// <summary>
        /// List order fixes both the column list and the values list; addRecord,
        /// addRecord_IDENTITY_on, updateRecord and getInsertSql return a message instead of working
        /// on an empty list.
        /// </summary>
        public List<UserColumn> _col = new List<UserColumn>();
        /// <summary>
        /// Appended after where 1=1 in updates, so left empty the update matches every row;
        /// get_updateSql may store it back with a leading and.
        /// </summary>
        public string _where = "";
        /// <summary>
        /// Blank input with bNull gives NULL; otherwise every single quote is swapped for a
        /// double-quote character and, for a positive length, the text is cut after that swap.
        /// Example: O'Neil with length 3 becomes 'O"N'.
        /// </summary>
        string toChars(string tmpValue, bool bNull, int length)
        {
            if (bNull && tmpValue.Trim() == "")
            {
                return "NULL";
            }
            // Zero or a negative length means no truncation.
            if (length <= 0)
            {
                return "'" + tmpValue.Replace('\'', '"') + "'";
            }
            else
            {
                if (tmpValue.Length <= length)
                {
                    return "'" + tmpValue.Replace('\'', '"') + "'";
                }
                else
                {
                    return "'" + tmpValue.Replace('\'', '"').Substring(0, length) + "'";
                }
            }
        }
        string toDouble(string strValue, bool bNull)
        {
            double tmpValue;
            try
            {
                tmpValue = Convert.ToDouble(strValue);
            }
            catch (System.Exception ee)
            {
                if (bNull)
                {
                    return "NULL";
                }
                tmpValue = 0;
            }
            return tmpValue.ToString().Replace(",", "");
        }

        /// <summary>
        /// Date-only values: blank input with bNull is NULL before any parsing; otherwise
        /// sString.toDateV2 parses it, and a failure gives NULL with bNull or today's date without
        /// it. Only the date part is kept, as a quoted yyyy-MM-dd literal.
        /// </summary>
        string toDateTime(string strValue, bool bNull)
        {
            if (strValue.Trim() == "" && bNull)
            {
                return "NULL";
            }
            DateTime tmpValue;
            try
            {
                tmpValue = sString.toDateV2(strValue);
            }
            catch (System.Exception ee)
            {
                if (bNull)
                {
                    return "NULL";
                }
                tmpValue = DateTime.Now;
            }
            return "'" + tmpValue.Date.ToString("yyyy-MM-dd") + "'";
        }

        string toDateTime_time(DateTime dtValue, bool bNull)
        {

            return "'" + dtValue.Date.ToString("yyyy-MM-dd HH:mm:ss") + ".000'";
        }
        /// <summary>
        /// Unlike toDateTime, blank text is not checked first; it fails Convert.ToDateTime and
        /// reaches the catch, giving NULL or the current moment depending on bNull.
        /// </summary>
        string toDateTime_time(string strValue, bool bNull)
        {
            DateTime tmpValue;
            try
            {
                tmpValue = Convert.ToDateTime(strValue);
            }
            catch (System.Exception ee)
            {
                if (bNull)
                {
                    return "NULL";
                }
                tmpValue = DateTime.Now;
            }
            return "'" + tmpValue.Date.ToString("yyyy-MM-dd HH:mm:ss") + ".000'";
        }
        /// <summary>
        /// Builds a Convert(Decimal(p,jd),n) expression. ASCII and full-width commas are stripped
        /// before parsing; unparsable input gives NULL with bNull, else 0. Example: 1,234.5 with jd
        /// 2 becomes 1234.5, formats with N2 as 1,234.50, loses the group comma and yields
        /// Convert(Decimal(18,2),1234.50).
        /// </summary>
        string toDecimal(string strValue, bool bNull, int jd)
        {
            strValue = strValue.Replace(",", "").Replace("，", "");
            decimal tmpValue;
            try
            {
                tmpValue = Convert.ToDecimal(strValue);
            }
            catch (System.Exception ee)
            {
                if (bNull)
                {
                    return "NULL";
                }
                tmpValue = 0.00m;
            }

            // The N format rounds to jd places and inserts group separators, which Replace removes
            // again; scales up to 6 use precision 18 and larger ones 28, so scale 12 gives
            // Decimal(28,12).
            if (jd <= 6)
            {
                return "Convert(Decimal(18," + jd + ")," + tmpValue.ToString("N" + jd).Replace(",", "") + ")";
            }
            else
            {
                return "Convert(Decimal(28," + jd + ")," + tmpValue.ToString("N" + jd).Replace(",", "") + ")";
            }
        }

        /// <summary>
        /// Turns the text into a boolean and then into its integer form through sString; there is
        /// no NULL branch, so _bNull is never consulted for bit columns.
        /// </summary>
        string toBit(string tmpValue)
        {
            return sString.BoolenToInt(sString.toBoolen(tmpValue));
        }
        public string addRecord(string dbname)//成功返回ID
        {
            if (_col.Count <= 0)
            {
                return "插入列有误";
            }
            string strSql = "insert into " + this._tablename + "(";
            string keyvalue = "";
            string colvalue = "";
            // Each item is added with a leading comma that Substring(1) below removes once, which
            // is why the empty list must return first.
            for (int i = 0; i < _col.Count; i++)
            {
                keyvalue = keyvalue + "," + _col[i]._colname;
                // Values are trimmed before conversion, so the converters never see leading or
                // trailing spaces.
                string tmpValue = _col[i]._colvalue.Trim();
                switch (_col[i]._coltype)
                {
                    case UserColumn.coltype.DateTime:
                        tmpValue = toDateTime(tmpValue, _col[i]._bNull);
                        break;
                    // DateTime_time is not parsed here: it is sent as quoted text cut to 30
                    // characters, and blank text becomes NULL whatever _bNull says.
                    case UserColumn.coltype.DateTime_time:
                        tmpValue = toChars(tmpValue, true, 30);
                        break;
                    case UserColumn.coltype.Double:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    // Int shares the double path, so the text is parsed as a double and written in
                    // its ToString form with no rounding.
                    case UserColumn.coltype.Int:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    // Each DecimalN case passes N, from 0 to 12, as the scale.
                    case UserColumn.coltype.Decimal0:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 0);
                        break;
                    case UserColumn.coltype.Decimal1:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 1);
                        break;
                    case UserColumn.coltype.Decimal2:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 2);
                        break;
                    case UserColumn.coltype.Decimal3:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 3);
                        break;
                    case UserColumn.coltype.Decimal4:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 4);
                        break;
                    case UserColumn.coltype.Decimal5:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 5);
                        break;
                    case UserColumn.coltype.Decimal6:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 6);
                        break;
                    case UserColumn.coltype.Decimal7:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 7);
                        break;
                    case UserColumn.coltype.Decimal8:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 8);
                        break;
                    case UserColumn.coltype.Decimal9:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 9);
                        break;
                    case UserColumn.coltype.Decimal10:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 10);
                        break;
                    case UserColumn.coltype.Decimal11:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 11);
                        break;
                    case UserColumn.coltype.Decimal12:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 12);
                        break;
                    case UserColumn.coltype.Bit:
                        tmpValue = toBit(tmpValue);
                        break;
                    // Function values are emitted trimmed but otherwise raw: no quotes, no
                    // conversion, no NULL mapping.
                    case UserColumn.coltype.Function:
                        break;
                    // Any other type is text, using the column's own _bNull and _length.
                    default:
                        tmpValue = toChars(tmpValue, _col[i]._bNull, _col[i]._length);
                        break;
                }
                colvalue = colvalue + "," + tmpValue;
            }
            keyvalue = keyvalue.Substring(1);
            colvalue = colvalue.Substring(1);
            // The identity select is in the same batch, so it runs straight after the insert in
            // the same session.
            strSql = strSql + keyvalue + ") values(" + colvalue + ") SELECT @@IDENTITY as 'ID'";
            return help_sql.GetValue(dbname, strSql);
        }

        /// <summary>
        /// Inserts explicit identity values: SQL Server accepts a value for an identity column only
        /// while IDENTITY_INSERT is ON for that table, and only one table per session may have it
        /// ON. So ON, the insert and OFF go as one list to help_sql.ExecSql_Trans_oneSqlRun, whose
        /// result is returned; no identity is selected.
        /// </summary>
        public string addRecord_IDENTITY_on(string dbname)
        {
            if (_col.Count <= 0)
            {
                return "插入列有误";
            }
            string sql_IDENTITY_ON = "SET IDENTITY_INSERT " + this._tablename + " ON ";
            string strSql = "insert into " + this._tablename + "(";

            string keyvalue = "";
            string colvalue = "";
            for (int i = 0; i < _col.Count; i++)
            {
                keyvalue = keyvalue + "," + _col[i]._colname;
                string tmpValue = _col[i]._colvalue.Trim();
                switch (_col[i]._coltype)
                {
                    case UserColumn.coltype.DateTime:
                        tmpValue = toDateTime(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.DateTime_time:
                        // Here DateTime_time text keeps up to 50 characters instead of the 30 used
                        // by the other builders.
                        tmpValue = toChars(tmpValue, true, 50);
                        break;
                    case UserColumn.coltype.Double:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.Int:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.Decimal0:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 0);
                        break;
                    case UserColumn.coltype.Decimal1:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 1);
                        break;
                    case UserColumn.coltype.Decimal2:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 2);
                        break;
                    case UserColumn.coltype.Decimal3:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 3);
                        break;
                    case UserColumn.coltype.Decimal4:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 4);
                        break;
                    case UserColumn.coltype.Decimal5:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 5);
                        break;
                    case UserColumn.coltype.Decimal6:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 6);
                        break;
                    case UserColumn.coltype.Decimal7:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 7);
                        break;
                    case UserColumn.coltype.Decimal8:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 8);
                        break;
                    case UserColumn.coltype.Decimal9:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 9);
                        break;
                    case UserColumn.coltype.Decimal10:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 10);
                        break;
                    case UserColumn.coltype.Decimal11:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 11);
                        break;
                    case UserColumn.coltype.Decimal12:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 12);
                        break;
                    case UserColumn.coltype.Bit:
                        tmpValue = toBit(tmpValue);
                        break;
                    case UserColumn.coltype.Function:
                        break;
                    default: tmpValue = toChars(tmpValue, _col[i]._bNull, _col[i]._length);
                        break;
                }
                colvalue = colvalue + "," + tmpValue;
            }
            keyvalue = keyvalue.Substring(1);
            colvalue = colvalue.Substring(1);
            strSql = strSql + keyvalue + ") values(" + colvalue + ") ";
            string sql_IDENTITY_OFF = "SET IDENTITY_INSERT " + this._tablename + " OFF";
            // The order of the list is the order the statements must run in; with OFF before the
            // insert, the explicit identity value would be rejected.
            List<string> mysql = new List<string>();
            mysql.Add(sql_IDENTITY_ON);
            mysql.Add(strSql);
            mysql.Add(sql_IDENTITY_OFF);
            return help_sql.ExecSql_Trans_oneSqlRun(dbname, mysql);
        }
        /// <summary>
        /// Sends get_updateSql's text to help_sql.ExceSql and always returns an empty string, since
        /// ExceSql's result is not looked at.
        /// </summary>
        public string updateRecord(string dbname)
        {
            if (_col.Count <= 0)
            {
                return "修改列为空.";
            }
            string strSql = get_updateSql();
            help_sql.ExceSql(dbname, strSql);
            return "";
        }
        /// <summary>
        /// Builds update table set name =value,... where 1=1 plus _where, converting values as the
        /// insert builders do. It has no guard of its own: with an empty _col, colvalue stays empty
        /// and Substring(1) throws ArgumentOutOfRangeException.
        /// </summary>
        public string get_updateSql()
        {
            string strSql = "update " + this._tablename + " set ";
            string colvalue = "";
            for (int i = 0; i < _col.Count; i++)
            {
                string tmpValue = _col[i]._colvalue.Trim();
                switch (_col[i]._coltype)
                {
                    case UserColumn.coltype.DateTime:
                        tmpValue = toDateTime(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.DateTime_time:
                        tmpValue = toChars(tmpValue, true, 30);
                        break;
                    case UserColumn.coltype.Double:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.Int:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.Decimal0:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 0);
                        break;
                    case UserColumn.coltype.Decimal1:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 1);
                        break;
                    case UserColumn.coltype.Decimal2:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 2);
                        break;
                    case UserColumn.coltype.Decimal3:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 3);
                        break;
                    case UserColumn.coltype.Decimal4:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 4);
                        break;
                    case UserColumn.coltype.Decimal5:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 5);
                        break;
                    case UserColumn.coltype.Decimal6:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 6);
                        break;
                    case UserColumn.coltype.Decimal7:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 7);
                        break;
                    case UserColumn.coltype.Decimal8:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 8);
                        break;
                    case UserColumn.coltype.Decimal9:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 9);
                        break;
                    case UserColumn.coltype.Decimal10:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 10);
                        break;
                    case UserColumn.coltype.Decimal11:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 11);
                        break;
                    case UserColumn.coltype.Decimal12:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 12);
                        break;
                    case UserColumn.coltype.Bit:
                        tmpValue = toBit(tmpValue);
                        break;
                    case UserColumn.coltype.Function:
                        break;
                    default:
                        tmpValue = toChars(tmpValue, _col[i]._bNull, _col[i]._length);
                        break;
                }
                // Pairs look like Qty =Convert(Decimal(18,2),5.00).
                colvalue = colvalue + "," + _col[i]._colname + " =" + tmpValue;
            }
            colvalue = colvalue.Substring(1);
            // A non-empty _where that does not begin with AND (ignoring leading spaces and case)
            // gets and put in front and is stored back, so a second call leaves it alone. Example:
            // id=5 gives ... where 1=1  and id=5.
            if (_where != "" && _where.TrimStart().ToUpper().IndexOf("AND ") != 0)
            {
                _where = " and " + _where;
            }
            strSql = strSql + colvalue + " where 1=1 " + this._where;
            return strSql;
        }
        /// <summary>
        /// Returns addRecord's insert text without the identity select and without running it; each
        /// value first goes through sString.toString before trimming. An empty _col returns the
        /// message in place of SQL.
        /// </summary>
        public string getInsertSql()
        {
            if (_col.Count <= 0)
            {
                return "插入列有误";
            }
            string strSql = "insert into " + this._tablename + "(";
            string keyvalue = "";
            string colvalue = "";
            for (int i = 0; i < _col.Count; i++)
            {
                keyvalue = keyvalue + "," + _col[i]._colname;
                string tmpValue = sString.toString(_col[i]._colvalue).Trim();
                switch (_col[i]._coltype)
                {
                    case UserColumn.coltype.DateTime:
                        tmpValue = toDateTime(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.DateTime_time:
                        tmpValue = toChars(tmpValue, true, 30);
                        break;
                    case UserColumn.coltype.Double:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.Int:
                        tmpValue = toDouble(tmpValue, _col[i]._bNull);
                        break;
                    case UserColumn.coltype.Decimal0:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 0);
                        break;
                    case UserColumn.coltype.Decimal1:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 1);
                        break;
                    case UserColumn.coltype.Decimal2:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 2);
                        break;
                    case UserColumn.coltype.Decimal3:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 3);
                        break;
                    case UserColumn.coltype.Decimal4:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 4);
                        break;
                    case UserColumn.coltype.Decimal5:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 5);
                        break;
                    case UserColumn.coltype.Decimal6:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 6);
                        break;
                    case UserColumn.coltype.Decimal7:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 7);
                        break;
                    case UserColumn.coltype.Decimal8:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 8);
                        break;
                    case UserColumn.coltype.Decimal9:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 9);
                        break;
                    case UserColumn.coltype.Decimal10:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 10);
                        break;
                    case UserColumn.coltype.Decimal11:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 11);
                        break;
                    case UserColumn.coltype.Decimal12:
                        tmpValue = toDecimal(tmpValue, _col[i]._bNull, 12);
                        break;
                    case UserColumn.coltype.Bit:
                        tmpValue = toBit(tmpValue);
                        break;
                    case UserColumn.coltype.Function:
                        break;
                    default:
                        tmpValue = toChars(tmpValue, _col[i]._bNull, _col[i]._length);
                        break;
                }

                colvalue = colvalue + "," + tmpValue;
            }
            keyvalue = keyvalue.Substring(1);
            colvalue = colvalue.Substring(1);
            strSql = strSql + keyvalue + ") values(" + colvalue + ") ";
            return strSql;
        }

    }
}
