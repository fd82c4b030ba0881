/*
 * Answers whether a user may use a menu entry by checking mu_auth for permission rows for any
 * group the user belongs to; the menu can be given by muid or looked up by pname in mu_menu.
 */
using System;

namespace dbhelp
{
  public static  class MenuAuth
    {
      /// <summary>
      /// Doubles single quotes so the value fits inside a quoted SQL literal, for example O'Neil
      /// becomes O''Neil; null becomes empty.
      /// </summary>
      private static string sqlText(string value)
      {
          return value == null ? "" : value.Replace("'", "''");
      }

      public static bool hasMenuId(string dbname,string uid,string muid)
      {
          bool Ret = false;

          string sql = "select * from mu_auth where cgid in (select cgid from sys_groupuser where cuser_id='" + sqlText(uid) + "') and muid='" + sqlText(muid) + "'";
          if (help_sql.IsHasnRow(dbname, sql))
          {
              Ret = true;//包含
          }
          return Ret;
      }

      public static bool hasMenuId_pname(string dbname, string uid, string pname)
      {
          string muid = help_sql.GetValue(dbname, "select muid from mu_menu where pname='"+sqlText(pname)+"'");
          //mu_menu 菜单表
          
          return hasMenuId(dbname,  uid,  muid);
      }
      public static string getMenuId_pname(string dbname, string uid, string pname)
      {
          string muid = help_sql.GetValue(dbname, "select muid from mu_menu where pname='" + sqlText(pname) + "'");
          //mu_menu 菜单表

          return muid;
      }
    }
}
