// A stand-in for SQL Server: turns the T-SQL forms that dbhelp itself sends and SQLite does not
// take into SQLite's, and splits a batch into its statements.
using System.Text;
using System.Text.RegularExpressions;

static class TSql
{
    const RegexOptions I = RegexOptions.IgnoreCase;

    public static string Rewrite(string sql)
    {
        // SQLite takes an explicit value for an INTEGER PRIMARY KEY column as it is.
        sql = Regex.Replace(sql, @"\bSET\s+IDENTITY_INSERT\s+\S+\s+(ON|OFF)\b", ";", I);
        sql = Regex.Replace(sql, @"@@IDENTITY\b", "last_insert_rowid()", I);
        sql = Regex.Replace(sql, @"\bConvert\s*\(\s*Decimal\s*\(\s*\d+\s*,\s*\d+\s*\)\s*,\s*([^()]*?)\s*\)", "$1", I);
        return Regex.Replace(sql, @"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+not\s+null)?(\s+primary\s+key)?", "integer primary key autoincrement", I);
    }

    static readonly string[] Starts = { "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER" };

    /// <summary>
    /// Splits at ';' and, outside quotes and parentheses, where a new statement starts with no
    /// ';' before it: at INSERT, UPDATE, DELETE, CREATE, DROP or ALTER, and at a SELECT that
    /// follows an INSERT ... VALUES(...), an UPDATE or a DELETE.
    /// </summary>
    public static List<string> Split(string sql)
    {
        var list = new List<string>();
        var cur = new StringBuilder();
        string first = null, prev = null;
        bool values = false;
        int depth = 0;
        for (int i = 0; i < sql.Length;)
        {
            char c = sql[i];
            if (c == '\'' || c == '"' || c == '[')
            {
                char end = c == '[' ? ']' : c;
                int j = i + 1;
                while (j < sql.Length)
                {
                    if (sql[j] != end) j++;
                    else if (end != ']' && j + 1 < sql.Length && sql[j + 1] == end) j += 2;
                    else break;
                }
                cur.Append(sql, i, Math.Min(j + 1, sql.Length) - i);
                i = j + 1;
                prev = "";
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '@')
            {
                int j = i;
                while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_' || sql[j] == '@')) j++;
                string word = sql.Substring(i, j - i).ToUpperInvariant();
                if (depth == 0)
                {
                    bool starts = Array.IndexOf(Starts, word) >= 0 && prev != "ON" && prev != "DO" && prev != "OR"
                        || word == "SELECT" && (first == "INSERT" && values || first == "UPDATE" || first == "DELETE");
                    if (starts && first != null && first != "WITH")
                    {
                        Flush(list, cur);
                        first = null;
                        values = false;
                    }
                    first ??= word;
                    values |= word == "VALUES";
                }
                cur.Append(sql, i, j - i);
                prev = word;
                i = j;
                continue;
            }
            if (c == '(') depth++;
            if (c == ')') depth--;
            if (c == ';' && depth == 0)
            {
                Flush(list, cur);
                first = null;
                values = false;
            }
            else
            {
                cur.Append(c);
            }
            if (!char.IsWhiteSpace(c)) prev = c.ToString();
            i++;
        }
        Flush(list, cur);
        return list;
    }

    static void Flush(List<string> list, StringBuilder cur)
    {
        string s = cur.ToString().Trim();
        if (s.Length > 0) list.Add(s);
        cur.Clear();
    }

    public static ushort Command(string statement)
    {
        switch (Regex.Match(statement, @"^\w+").Value.ToUpperInvariant())
        {
            case "INSERT": return 0xC3;
            case "DELETE": return 0xC4;
            case "UPDATE": return 0xC5;
            default: return 0;
        }
    }
}
