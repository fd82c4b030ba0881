// A stand-in for SQL Server: the TDS 7.4 framing and tokens that the SqlClient calls of dbhelp
// need, written from the protocol's description (packets, LOGINACK, ENVCHANGE, COLMETADATA, ROW,
// ERROR, DONE, RPC parameter values). Nothing is encrypted.
using System.Text;

/// <summary>Builds the token stream of one response.</summary>
sealed class Tokens
{
    public const ushort DoneMore = 0x01, DoneError = 0x02, DoneInXact = 0x04, DoneCount = 0x10, DoneAttn = 0x20;

    readonly MemoryStream ms = new MemoryStream();
    readonly BinaryWriter w;

    public Tokens()
    {
        w = new BinaryWriter(ms, Encoding.Unicode);
    }

    public byte[] ToArray()
    {
        return ms.ToArray();
    }

    /// <summary>A token whose body starts with its 2-byte length.</summary>
    void Token(byte type, Action<BinaryWriter> body)
    {
        var part = new MemoryStream();
        body(new BinaryWriter(part, Encoding.Unicode));
        w.Write(type);
        w.Write((ushort)part.Length);
        w.Write(part.ToArray());
    }

    static void BVarChar(BinaryWriter b, string s)
    {
        if (s.Length > 255) s = s.Substring(0, 255);
        b.Write((byte)s.Length);
        b.Write(Encoding.Unicode.GetBytes(s));
    }

    static void BVarByte(BinaryWriter b, byte[] v)
    {
        b.Write((byte)v.Length);
        b.Write(v);
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Token(0xE3, b => { b.Write(type); BVarChar(b, newValue); BVarChar(b, oldValue); });
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        Token(0xE3, b => { b.Write(type); BVarByte(b, newValue); BVarByte(b, oldValue); });
    }

    public void LoginAck()
    {
        Token(0xAD, b =>
        {
            b.Write((byte)1);
            b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(b, "SQL Server stand-in");
            b.Write(new byte[] { 15, 0, 0, 0 });
        });
    }

    public void Error(string message)
    {
        Token(0xAA, b =>
        {
            // Every error goes out as number 50000, state 1, class 16, whatever failed. SQL Server
            // sends each error's own number and severity, so code testing SqlException.Number sees
            // only 50000 here.
            b.Write(50000);
            b.Write((byte)1);
            b.Write((byte)16);
            if (message.Length > 4000) message = message.Substring(0, 4000);
            b.Write((ushort)message.Length);
            b.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(b, "127.0.0.1");
            BVarChar(b, "");
            b.Write(1);
        });
    }

    public void Done(ushort status, ushort curCmd, long rowCount)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(curCmd);
        w.Write(rowCount);
    }

    /// <summary>
    /// A result set: each column is bigint, float, nvarchar(max) or varbinary(max), after the
    /// SQLite storage classes of its values (integer, real, text, blob); a column of nulls only is
    /// nvarchar(max).
    /// </summary>
    public void Rows(string[] names, List<object[]> rows)
    {
        var kinds = new char[names.Length];
        for (int c = 0; c < names.Length; c++)
        {
            var seen = rows.Select(r => r[c]).Where(v => !(v is DBNull)).Select(v => v is long ? 'i' : v is double ? 'r' : v is byte[] ? 'b' : 't').Distinct().ToList();
            // Column types come from the stored values, not the declared columns. A decimal or
            // datetime column comes back as bigint, float or nvarchar according to how SQLite
            // stored it, unlike SQL Server, which reports the declared type.
            kinds[c] = seen.Count == 0 ? 't' : seen.Count == 1 ? seen[0] : seen.All(k => k == 'i' || k == 'r') ? 'r' : 't';
        }
        w.Write((byte)0x81);
        w.Write((ushort)names.Length);
        for (int c = 0; c < names.Length; c++)
        {
            w.Write(0);
            w.Write((ushort)0x0001);
            switch (kinds[c])
            {
                case 'i': w.Write(new byte[] { 0x26, 8 }); break;
                case 'r': w.Write(new byte[] { 0x6D, 8 }); break;
                case 'b': w.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                default: w.Write(new byte[] { 0xE7, 0xFF, 0xFF, 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
            }
            BVarChar(w, names[c]);
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < names.Length; c++)
            {
                object v = row[c];
                if (kinds[c] == 'i' || kinds[c] == 'r')
                {
                    if (v is DBNull) { w.Write((byte)0); continue; }
                    w.Write((byte)8);
                    if (kinds[c] == 'i') w.Write((long)v); else w.Write(Convert.ToDouble(v));
                    continue;
                }
                if (v is DBNull) { w.Write(ulong.MaxValue); continue; }
                byte[] data = kinds[c] == 'b' ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                w.Write((ulong)data.Length);
                if (data.Length > 0)
                {
                    w.Write(data.Length);
                    w.Write(data);
                }
                w.Write(0);
            }
        }
    }
}

/// <summary>Reads the typed values of RPC parameters.</summary>
static class TdsValue
{
    public static string Text(byte[] b, int pos, int bytes)
    {
        return Encoding.Unicode.GetString(b, pos, bytes);
    }

    /// <summary>One TYPE_INFO and value; strings, integers, reals or null, as SQLite binds them.</summary>
    public static object Read(byte[] b, ref int pos)
    {
        byte type = b[pos++];
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6D: // FLTN
            case 0x6F: // DATETIMN
                {
                    pos++;
                    int len = b[pos++];
                    int at = pos;
                    pos += len;
                    if (len == 0) return null;
                    if (type == 0x6D) return len == 4 ? BitConverter.ToSingle(b, at) : BitConverter.ToDouble(b, at);
                    if (type == 0x6F)
                    {
                        DateTime day = new DateTime(1900, 1, 1);
                        DateTime dt = len == 4 ? day.AddDays(BitConverter.ToUInt16(b, at)).AddMinutes(BitConverter.ToUInt16(b, at + 2))
                            : day.AddDays(BitConverter.ToInt32(b, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, at + 4) * 10 / 3.0));
                        // Datetime parameters are bound as text in this format, while SQL Server
                        // keeps them as datetime values.
                        return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    }
                    if (type == 0x68) return b[at] != 0 ? 1L : 0L;
                    return len == 1 ? b[at] : len == 2 ? BitConverter.ToInt16(b, at) : len == 4 ? BitConverter.ToInt32(b, at) : BitConverter.ToInt64(b, at);
                }
            case 0x6A: // DECIMALN
            case 0x6C: // NUMERICN
                {
                    pos += 2;
                    byte scale = b[pos++];
                    int len = b[pos++];
                    int at = pos;
                    pos += len;
                    if (len == 0) return null;
                    var mag = new byte[16];
                    Array.Copy(b, at + 1, mag, 0, len - 1);
                    var d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), b[at] == 0, scale);
                    // DECIMAL and NUMERIC parameters are bound as double, so digits beyond double
                    // precision are lost, where SQL Server keeps the exact decimal.
                    return (double)d;
                }
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
                {
                    ushort max = BitConverter.ToUInt16(b, pos);
                    pos += 7;
                    if (max == 0xFFFF)
                    {
                        ulong total = BitConverter.ToUInt64(b, pos);
                        pos += 8;
                        if (total == ulong.MaxValue) return null;
                        var sb = new StringBuilder();
                        for (int chunk; (chunk = BitConverter.ToInt32(b, pos)) != 0; pos += chunk)
                        {
                            pos += 4;
                            sb.Append(Text(b, pos, chunk));
                        }
                        pos += 4;
                        return sb.ToString();
                    }
                    ushort len = BitConverter.ToUInt16(b, pos);
                    pos += 2;
                    if (len == 0xFFFF) return null;
                    pos += len;
                    return Text(b, pos - len, len);
                }
            case 0x63: // NTEXT
                {
                    pos += 9;
                    int len = BitConverter.ToInt32(b, pos);
                    pos += 4;
                    if (len < 0) return null;
                    pos += len;
                    return Text(b, pos - len, len);
                }
            default:
                // Other parameter types, such as varbinary, uniqueidentifier or datetime2, throw
                // here, although SQL Server accepts them.
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported by this stand-in");
        }
    }
}
