// A stand-in for SQL Server, for running dbhelp where SQL Server can't be had: a TDS listener on
// 127.0.0.1 that hands the SQL to SQLite, one database file per database name in the data folder
// and one SQLite connection per client connection.
// Usage: sqlserver [port=1433] [data folder=data]
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
string dataDir = Path.GetFullPath(args.Length > 1 ? args[1] : "data");
Directory.CreateDirectory(dataDir);
// Only clients on this machine can connect, unlike SQL Server, which can accept remote
// connections.
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", data in " + dataDir);
while (true)
{
    var session = new Session(listener.AcceptTcpClient(), dataDir);
    new Thread(session.Run) { IsBackground = true }.Start();
}

sealed class Session
{
    readonly TcpClient client;
    readonly Stream net;
    readonly string dataDir;
    SqliteConnection db;
    SqliteTransaction tx;
    long txId;
    int packetSize = 4096;
    byte packetId;

    public Session(TcpClient client, string dataDir)
    {
        this.client = client;
        this.net = client.GetStream();
        this.dataDir = dataDir;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                byte status;
                byte[] body;
                byte type = Receive(out status, out body);
                if ((status & 0x08) != 0) EndTransaction(false);
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: Login(body); break;
                    case 0x01: int start = Headers(body); Execute(TdsValue.Text(body, start, body.Length - start), new List<KeyValuePair<string, object>>()); break;
                    case 0x03: Rpc(body); break;
                    case 0x0E: TransactionRequest(body); break;
                    // Each request runs to completion before the next message is read, so an
                    // attention cancels nothing here; it is only acknowledged, while SQL Server
                    // stops the running request.
                    case 0x06: var t = new Tokens(); t.Done(Tokens.DoneAttn, 0, 0); Send(t); break;
                }
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        finally
        {
            tx?.Dispose();
            db?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>Reads one message, packet by packet until end of message.</summary>
    byte Receive(out byte status, out byte[] body)
    {
        var ms = new MemoryStream();
        var head = new byte[8];
        byte type;
        status = 0;
        do
        {
            net.ReadExactly(head);
            type = head[0];
            status |= head[1];
            var part = new byte[((head[2] << 8) | head[3]) - 8];
            net.ReadExactly(part);
            ms.Write(part);
        } while ((head[1] & 0x01) == 0);
        body = ms.ToArray();
        return type;
    }

    void Send(Tokens tokens)
    {
        Send(tokens.ToArray());
    }

    void Send(byte[] data)
    {
        int size = packetSize - 8, at = 0;
        do
        {
            int n = Math.Min(size, data.Length - at);
            bool last = at + n == data.Length;
            net.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 53, ++packetId, 0 });
            net.Write(data, at, n);
            at += n;
        } while (at < data.Length);
        net.Flush();
    }

    /// <summary>The length of ALL_HEADERS, which starts SQL batch, RPC and transaction requests.</summary>
    static int Headers(byte[] body)
    {
        return BitConverter.ToInt32(body, 0);
    }

    /// <summary>VERSION 15.0, ENCRYPTION NOT_SUP, INSTOPT 0, MARS off.</summary>
    void PreLogin()
    {
        Send(new byte[] {
            0, 0, 21, 0, 6,  1, 0, 27, 0, 1,  2, 0, 28, 0, 1,  4, 0, 29, 0, 1,  0xFF,
            15, 0, 0, 0, 0, 0,  2,  0,  0 });
    }

    void Login(byte[] body)
    {
        // The user name and password in the login packet are never read, so any login is accepted
        // here, where SQL Server rejects bad credentials.
        packetSize = Math.Max(512, BitConverter.ToInt32(body, 8));
        string dbName = TdsValue.Text(body, BitConverter.ToUInt16(body, 68), BitConverter.ToUInt16(body, 70) * 2);
        string file = new string(dbName.Where(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '-').ToArray());
        if (file == "") file = dbName = "master";
        db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(dataDir, file + ".db") }.ToString());
        db.Open();
        var t = new Tokens();
        t.EnvChange(1, dbName, "master");
        t.EnvChange(7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[0]);
        t.LoginAck();
        t.EnvChange(4, packetSize.ToString(), "4096");
        t.Done(0, 0, 0);
        Send(t);
    }

    /// <summary>sp_executesql: the statement, the parameter declarations, then the values.</summary>
    void Rpc(byte[] body)
    {
        int pos = Headers(body);
        ushort nameLen = BitConverter.ToUInt16(body, pos);
        pos += 2;
        string proc = nameLen == 0xFFFF ? (BitConverter.ToUInt16(body, pos) == 10 ? "sp_executesql" : "") : TdsValue.Text(body, pos, nameLen * 2);
        pos += (nameLen == 0xFFFF ? 2 : nameLen * 2) + 2;
        var values = new List<KeyValuePair<string, object>>();
        try
        {
            while (pos < body.Length)
            {
                int n = body[pos++] * 2;
                string name = TdsValue.Text(body, pos, n);
                pos += n + 1;
                values.Add(new KeyValuePair<string, object>(name, TdsValue.Read(body, ref pos)));
            }
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count < 1)
            {
                // Any other procedure, such as a stored procedure of the database, gets an error
                // here, while SQL Server would run it.
                throw new NotSupportedException("only sp_executesql is supported by this stand-in");
            }
        }
        catch (Exception e)
        {
            var t = new Tokens();
            t.Error(e.Message);
            t.Done(Tokens.DoneError, 0, 0);
            Send(t);
            return;
        }
        Execute((string)values[0].Value, values.Skip(2).ToList());
    }

    void Execute(string sql, List<KeyValuePair<string, object>> values)
    {
        var t = new Tokens();
        // The batch runs on SQLite after these rewrites, so T-SQL outside them fails with SQLite's
        // own message rather than SQL Server's.
        var statements = TSql.Split(TSql.Rewrite(sql));
        for (int i = 0; i < statements.Count; i++)
        {
            ushort more = (ushort)((i < statements.Count - 1 ? Tokens.DoneMore : 0) | (tx != null ? Tokens.DoneInXact : 0));
            try
            {
                using var cmd = db.CreateCommand();
                cmd.CommandText = statements[i];
                cmd.Transaction = tx;
                foreach (var v in values) cmd.Parameters.AddWithValue(v.Key, v.Value ?? DBNull.Value);
                using var reader = cmd.ExecuteReader();
                if (reader.FieldCount > 0)
                {
                    var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    t.Rows(names, rows);
                    t.Done((ushort)(more | Tokens.DoneCount), 0xC1, rows.Count);
                }
                else
                {
                    ushort cmdType = TSql.Command(statements[i]);
                    t.Done((ushort)(more | (cmdType != 0 ? Tokens.DoneCount : 0)), cmdType, Math.Max(0, reader.RecordsAffected));
                }
            }
            catch (Exception e)
            {
                t.Error(e.Message);
                t.Done((ushort)(Tokens.DoneError | (tx != null ? Tokens.DoneInXact : 0)), 0, 0);
                Send(t);
                return;
            }
        }
        if (statements.Count == 0) t.Done(0, 0, 0);
        Send(t);
    }

    /// <summary>Begin (5), commit (7) and rollback (8) of a local transaction.</summary>
    void TransactionRequest(byte[] body)
    {
        ushort request = BitConverter.ToUInt16(body, Headers(body));
        var t = new Tokens();
        try
        {
            if (request == 5)
            {
                tx ??= db.BeginTransaction();
                t.EnvChange(8, BitConverter.GetBytes(++txId), new byte[0]);
            }
            else if (request == 7 || request == 8)
            {
                EndTransaction(request == 7);
                t.EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(txId));
            }
            t.Done(0, 0, 0);
        }
        catch (Exception e)
        {
            t.Error(e.Message);
            t.Done(Tokens.DoneError, 0, 0);
        }
        Send(t);
    }

    void EndTransaction(bool commit)
    {
        if (tx == null) return;
        var done = tx;
        tx = null;
        using (done)
        {
            if (commit) done.Commit(); else done.Rollback();
        }
    }
}
