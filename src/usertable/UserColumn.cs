/*
 * Describes one column for user-defined table operations: its name, a type code, a nullable flag,
 * the value as text, and a length. Each constructor fills every field; the shorter ones set length
 * to 0, and the name/value form assumes Chars and nullable.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;

namespace dbhelp.usertable
{
    //自定义的表操作库
    public struct UserColumn
    {
        public string _colname;
        public coltype _coltype;
        public bool _bNull;
        public string _colvalue;
        public int _length;
        /// <summary>
        /// The codes are not contiguous (3 and 12 to 15 are unused), so integers cast to this enum
        /// must use exactly these values.
        /// </summary>
        public enum coltype
        { 
            Chars=0,
            Int=1,
            Double=2,
            DateTime=4,
            Function=5,
            Decimal0=6,
            Decimal1 = 7,
            Decimal2 = 8,
            Decimal3 = 9,
            Decimal4 = 10,
            Decimal5 = 11,
            Decimal6 = 16,
            DateTime_time = 17,
            //--------字节类型 0/1
            Bit = 18,
            Decimal7 = 19,
            Decimal8 = 20,
            Decimal9 = 21,
            Decimal10 = 22,
            Decimal11 = 23,
            Decimal12 = 24

        }
        /// <summary>
        /// Length defaults to 0 here.
        /// </summary>
        public UserColumn(string colname,coltype type,bool bNull,string colvalue)
        {
            _colname=colname;
            _coltype=type;
            _bNull=bNull;
            _colvalue=colvalue;
            _length=0;
        }
        public UserColumn(string colname, coltype type, bool bNull, string colvalue,int length)
        {
            _colname = colname;
            _coltype = type;
            _bNull = bNull;
            _colvalue = colvalue;
            _length = length;
        }
        /// <summary>
        /// Type defaults to Chars and the column to nullable.
        /// </summary>
        public UserColumn(string colname,string colvalue)
        {
            _colname = colname;
            _coltype=UserColumn.coltype.Chars;
            _bNull=true;
            _colvalue=colvalue;
            _length = 0;
        }
    }
}
