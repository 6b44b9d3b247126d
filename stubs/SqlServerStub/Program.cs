// Stand-in for Microsoft SQL Server, which can't be had on this project's machines.
// It speaks just enough TDS 7.4 on a loopback port for System.Data.SqlClient (Mono's) to log in,
// send SQL batches and sp_executesql calls, and read their results; the SQL itself runs in SQLite
// (Microsoft.Data.Sqlite) in the database file it is given. Encryption is not supported, and any
// login is accepted. It knows no table of its own: only a few T-SQL forms are turned into SQLite's
// (IDENTITY keys, DATEDIFF, GETDATE, SET options).
// Usage: SqlServerStub <database file> [--port N] [--script file.sql]
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

/// <summary>
/// Main may first run a setup script's statements through a throwaway Session, then accepts
/// loopback clients forever, giving each its own background thread, Session and SQLite connection.
/// A Session reads whole TDS messages, answers prelogin and login with fixed replies, and hands
/// batches and sp_executesql calls to Execute. Execute splits and rewrites each statement, runs it,
/// and gathers every token into one reply sent as packets. The FMTONLY and NO_BROWSETABLE settings
/// are kept per session and shape later result sets.
/// </summary>
class Program
{
    static string _dbFile;

    static int Main(string[] args)
    {
        int port = 1433;
        string script = null;
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--script") script = args[++i];
        }
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: SqlServerStub <database file> [--port N] [--script file.sql]");
            return 2;
        }
        _dbFile = args[0];
        if (script != null)
        {
            Session setup = new Session(null);
            foreach (string sql in Session.Split(File.ReadAllText(script)))
                setup.Query(sql, new Dictionary<string, object>()).Dispose();
            setup.db.Dispose();
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SqlServerStub listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client.GetStream()).Run()) { IsBackground = true }.Start();
        }
    }

    public static SqliteConnection Open()
    {
        SqliteConnection db = new SqliteConnection("Data Source=" + _dbFile);
        db.Open();
        // GETDATE here yields the local time as text, where SQL Server returns a datetime value.
        db.CreateFunction("GETDATE", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        db.CreateFunction("DATEDIFF", (string part, string from, string to) =>
        {
            if (from == null || to == null) return (long?)null;
            // Only the day part is computed, spelled in full. SQL Server's DATEDIFF also takes the
            // abbreviation dd and parts such as year, month or hour, which here raise an error.
            if (part.ToLowerInvariant() != "day") throw new NotSupportedException("DATEDIFF(" + part + ") is not supported");
            return (long)(DateTime.Parse(to, CultureInfo.InvariantCulture).Date - DateTime.Parse(from, CultureInfo.InvariantCulture).Date).TotalDays;
        });
        return db;
    }
}

class Session
{
    const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    // the column kinds other than string: int, bigint, bit, float, datetime
    const string Kinds = "ilbfd";
    static readonly byte[] NullableTypes = { 0x26, 0x26, 0x68, 0x6D, 0x6F }, FixedTypes = { 0x38, 0x7F, 0x32, 0x3E, 0x3D }, Sizes = { 4, 8, 1, 8, 8 };

    readonly Stream _net;
    public readonly SqliteConnection db = Program.Open();
    bool _fmtOnly, _browse;
    byte _packetId;

    public Session(Stream net)
    {
        _net = net;
    }

    public void Run()
    {
        try
        {
            byte type;
            byte[] msg;
            while ((msg = ReadMessage(out type)) != null)
            {
                // Only prelogin, login, batch and RPC messages are handled. An attention (cancel)
                // request or any other type closes the connection, where SQL Server answers it.
                if (type == 0x12) Send(PreloginReply());
                else if (type == 0x10) Send(LoginReply(msg));
                else if (type == 0x01) Execute(Encoding.Unicode.GetString(msg, SkipHeaders(msg), msg.Length - SkipHeaders(msg)), new Dictionary<string, object>(), false);
                else if (type == 0x03) Rpc(msg);
                else return;
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            _net.Dispose();
            db.Dispose();
        }
    }

    byte[] ReadMessage(out byte type)
    {
        MemoryStream msg = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!ReadFull(header)) return null;
            type = header[0];
            byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadFull(body)) return null;
            msg.Write(body, 0, body.Length);
        } while ((header[1] & 0x01) == 0);
        return msg.ToArray();
    }

    bool ReadFull(byte[] buf)
    {
        for (int read = 0, n; read < buf.Length; read += n)
            if ((n = _net.Read(buf, read, buf.Length - read)) == 0) return false;
        return true;
    }

    // Sends a reply as packets of at most 4096 bytes, the size the login sets.
    void Send(MemoryStream reply)
    {
        byte[] data = reply.ToArray();
        int offset = 0;
        do
        {
            int len = Math.Min(4088, data.Length - offset);
            bool last = offset + len == data.Length;
            byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, ++_packetId, 0 };
            _net.Write(header, 0, 8);
            _net.Write(data, offset, len);
            offset += len;
        } while (offset < data.Length);
        _net.Flush();
    }

    static MemoryStream PreloginReply()
    {
        // options: VERSION, ENCRYPTION (not supported), INSTOPT (default instance), MARS (off)
        byte[] options = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                           10, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 };
        MemoryStream reply = new MemoryStream();
        reply.Write(options, 0, options.Length);
        return reply;
    }

    static MemoryStream LoginReply(byte[] login)
    {
        string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), 2 * BitConverter.ToUInt16(login, 70));
        MemoryStream reply = new MemoryStream();
        BinaryWriter w = new BinaryWriter(reply);
        EnvChange(w, 1, BVarChar(database), BVarChar("master"));
        EnvChange(w, 7, BVarByte(Collation), BVarByte(new byte[0]));
        MemoryStream ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }, 0, 4);
        byte[] name = BVarChar("SqlServerStub");
        ack.Write(name, 0, name.Length);
        ack.Write(new byte[] { 10, 0, 0, 0 }, 0, 4);
        Token(w, 0xAD, ack.ToArray());
        EnvChange(w, 4, BVarChar("4096"), BVarChar("4096"));
        Done(w, 0xFD, 0, 0);
        return reply;
    }

    static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
    {
        byte[] body = new byte[1 + newValue.Length + oldValue.Length];
        body[0] = type;
        newValue.CopyTo(body, 1);
        oldValue.CopyTo(body, 1 + newValue.Length);
        Token(w, 0xE3, body);
    }

    static void Token(BinaryWriter w, byte token, byte[] body)
    {
        w.Write(token);
        w.Write((ushort)body.Length);
        w.Write(body);
    }

    static byte[] BVarChar(string s)
    {
        byte[] chars = Encoding.Unicode.GetBytes(s);
        byte[] b = new byte[1 + chars.Length];
        b[0] = (byte)s.Length;
        chars.CopyTo(b, 1);
        return b;
    }

    static byte[] BVarByte(byte[] bytes)
    {
        byte[] b = new byte[1 + bytes.Length];
        b[0] = (byte)bytes.Length;
        bytes.CopyTo(b, 1);
        return b;
    }

    // curCmd: SqlClient takes a row count as the records affected only for INSERT, DELETE and UPDATE
    static void Done(BinaryWriter w, byte token, int status, long rows, string statement = "select")
    {
        string verb = Regex.Match(statement, @"^\s*(\w+)").Groups[1].Value.ToLowerInvariant();
        w.Write(token);
        w.Write((ushort)status);
        w.Write((ushort)(verb == "insert" ? 0xC3 : verb == "delete" ? 0xC4 : verb == "update" ? 0xC5 : 0xC1));
        w.Write(rows);
    }

    static int SkipHeaders(byte[] msg)
    {
        return BitConverter.ToInt32(msg, 0);
    }

    // RPC: only sp_executesql (procedure id 10), whose parameters are the statement, the
    // parameters' declaration and their values.
    void Rpc(byte[] msg)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(msg));
        r.BaseStream.Position = SkipHeaders(msg);
        ushort nameLen = r.ReadUInt16();
        string proc = nameLen == 0xFFFF ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(2 * nameLen));
        r.ReadUInt16();
        List<string> names = new List<string>();
        List<object> values = new List<object>();
        while (r.BaseStream.Position < msg.Length)
        {
            names.Add(Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte())));
            r.ReadByte();
            values.Add(ReadValue(r));
        }
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        for (int i = 2; i < names.Count; i++)
            parameters[names[i]] = values[i];
        if (proc != "#10" && proc.ToLowerInvariant() != "sp_executesql")
            Execute(null, parameters, true, "procedure " + proc + " is not supported");
        else
            Execute((string)values[0], parameters, true);
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F:
                r.ReadByte();
                int len = r.ReadByte();
                if (len == 0) return DBNull.Value;
                if (type == 0x68) return (long)r.ReadByte();
                if (type == 0x6D) return len == 4 ? r.ReadSingle() : r.ReadDouble();
                if (type == 0x6F) return Epoch.AddDays(r.ReadInt32()).AddMilliseconds(Math.Round(r.ReadUInt32() * 10 / 3.0)).ToString("yyyy-MM-dd HH:mm:ss.fff");
                return len == 1 ? r.ReadByte() : len == 2 ? r.ReadInt16() : len == 4 ? r.ReadInt32() : r.ReadInt64();
            case 0xE7:
                ushort max = r.ReadUInt16();
                r.ReadBytes(5);
                if (max != 0xFFFF)
                {
                    ushort size = r.ReadUInt16();
                    return size == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(size));
                }
                if (r.ReadUInt64() == ulong.MaxValue) return DBNull.Value;
                MemoryStream text = new MemoryStream();
                for (int chunk; (chunk = r.ReadInt32()) != 0; )
                    text.Write(r.ReadBytes(chunk), 0, chunk);
                return Encoding.Unicode.GetString(text.ToArray());
            case 0x63:
                r.ReadInt32();
                r.ReadBytes(5);
                int length = r.ReadInt32();
                return length == -1 ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
            default:
                // SQL Server accepts parameters of its other types too, such as decimal or
                // varbinary. Here any type other than the int, bit, float, datetime and string
                // ones above fails with an error.
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }
    }

    // Splits a batch into statements at the semicolons outside strings, names and comments, and at SET options.
    public static List<string> Split(string batch)
    {
        List<string> statements = new List<string>();
        StringBuilder sb = new StringBuilder();
        char quote = '\0';
        for (int i = 0; i < batch.Length; i++)
        {
            char c = batch[i];
            if (quote != '\0')
            {
                if (c == quote) quote = '\0';
            }
            else if (c == '\'' || c == '"') quote = c;
            else if (c == '[') quote = ']';
            else if (c == '-' && i + 1 < batch.Length && batch[i + 1] == '-')
            {
                while (i < batch.Length && batch[i] != '\n') i++;
                continue;
            }
            else if (c == ';')
            {
                statements.Add(sb.ToString());
                sb.Clear();
                continue;
            }
            sb.Append(c);
        }
        statements.Add(sb.ToString());
        // SqlClient puts its SET options around a command without semicolons
        List<string> result = new List<string>();
        foreach (string statement in statements)
            foreach (string part in Regex.Split(statement, @"(\bset\s+\w+\s+(?:on|off)\b)", RegexOptions.IgnoreCase))
                if (part.Trim().Length > 0) result.Add(part);
        return result;
    }

    public SqliteDataReader Query(string sql, Dictionary<string, object> parameters)
    {
        sql = Regex.Replace(sql, @"\bint\s+identity\s*(\(\s*\d+\s*,\s*\d+\s*\))?\s+(not\s+null\s+)?primary\s+key", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bdatediff\s*\(\s*(\w+)\s*,", "DATEDIFF('$1',", RegexOptions.IgnoreCase);
        SqliteCommand cmd = db.CreateCommand();
        cmd.CommandText = sql;
        foreach (KeyValuePair<string, object> p in parameters)
            cmd.Parameters.AddWithValue(p.Key, p.Value);
        return cmd.ExecuteReader();
    }

    void Execute(string batch, Dictionary<string, object> parameters, bool rpc, string error = null)
    {
        MemoryStream reply = new MemoryStream();
        BinaryWriter w = new BinaryWriter(reply);
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            if (error != null) throw new NotSupportedException(error);
            List<string> statements = Split(batch);
            for (int i = 0; i < statements.Count; i++)
            {
                int more = rpc || i < statements.Count - 1 ? DoneMore : 0;
                Match set = Regex.Match(statements[i], @"^\s*set\s+(\w+)\s+(on|off)\s*$", RegexOptions.IgnoreCase);
                if (set.Success)
                {
                    bool on = set.Groups[2].Value.ToLowerInvariant() == "on";
                    string option = set.Groups[1].Value.ToUpperInvariant();
                    // Every other SET option is accepted and ignored, where SQL Server applies it.
                    if (option == "FMTONLY") _fmtOnly = on;
                    if (option == "NO_BROWSETABLE") _browse = on;
                    Done(w, done, more, 0);
                    continue;
                }
                using (SqliteDataReader reader = Query(statements[i], parameters))
                {
                    if (reader.FieldCount == 0)
                        Done(w, done, more | (reader.RecordsAffected >= 0 ? DoneCount : 0), Math.Max(0, reader.RecordsAffected), statements[i]);
                    else
                        Done(w, done, more | DoneCount, WriteResult(w, reader));
                }
            }
            if (rpc) Done(w, 0xFE, 0, 0);
        }
        catch (Exception e) when (e is SqliteException || e is NotSupportedException || e is FormatException || e is InvalidCastException)
        {
            MemoryStream err = new MemoryStream();
            BinaryWriter ew = new BinaryWriter(err);
            ew.Write(50000);
            ew.Write((byte)1);
            ew.Write((byte)16);
            ew.Write((ushort)e.Message.Length);
            ew.Write(Encoding.Unicode.GetBytes(e.Message));
            ew.Write(BVarChar("SqlServerStub"));
            ew.Write((byte)0);
            ew.Write(1);
            Token(w, 0xAA, err.ToArray());
            Done(w, rpc ? (byte)0xFE : (byte)0xFD, DoneError, 0);
        }
        Send(reply);
    }

    // Writes COLMETADATA, in browse mode TABNAME and COLINFO, then the rows; returns how many.
    long WriteResult(BinaryWriter w, SqliteDataReader reader)
    {
        List<object[]> rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        DataTable schema = reader.GetSchemaTable();
        int count = reader.FieldCount;
        char[] kinds = new char[count];
        bool[] nullable = new bool[count];
        List<string> tables = new List<string>();
        w.Write((byte)0x81);
        w.Write((ushort)count);
        for (int i = 0; i < count; i++)
        {
            DataRow col = schema.Rows[i];
            bool expression = col["BaseColumnName"] is DBNull;
            bool identity = !expression && (bool)col["IsAutoIncrement"];
            kinds[i] = Kind(expression ? null : reader.GetDataTypeName(i), rows, i);
            if (!expression && !tables.Contains((string)col["BaseTableName"]))
                tables.Add((string)col["BaseTableName"]);
            w.Write(0);
            nullable[i] = !(col["IsKey"] is bool && (bool)col["IsKey"]) && !(col["AllowDBNull"] is bool && !(bool)col["AllowDBNull"]);
            w.Write((ushort)((nullable[i] ? 0x01 : 0)
                | (expression || identity ? 0 : 0x08) | (identity ? 0x10 : 0)));
            int k = Kinds.IndexOf(kinds[i]);
            if (k < 0)
            {
                // String columns are always described as nvarchar(max), whatever their declared
                // type or length, where SQL Server reports the declared type and size.
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF);
                w.Write(Collation);
            }
            else if (nullable[i])
            {
                w.Write(NullableTypes[k]);
                w.Write(Sizes[k]);
            }
            else
                w.Write(FixedTypes[k]);
            w.Write(BVarChar(reader.GetName(i)));
        }
        if (_browse)
        {
            MemoryStream names = new MemoryStream();
            BinaryWriter nw = new BinaryWriter(names);
            foreach (string table in tables)
            {
                nw.Write((byte)1);
                nw.Write((ushort)table.Length);
                nw.Write(Encoding.Unicode.GetBytes(table));
            }
            Token(w, 0xA4, names.ToArray());
            MemoryStream info = new MemoryStream();
            BinaryWriter iw = new BinaryWriter(info);
            for (int i = 0; i < count; i++)
            {
                DataRow col = schema.Rows[i];
                bool expression = col["BaseColumnName"] is DBNull;
                bool renamed = !expression && (string)col["BaseColumnName"] != reader.GetName(i);
                iw.Write((byte)(i + 1));
                iw.Write((byte)(expression ? 0 : tables.IndexOf((string)col["BaseTableName"]) + 1));
                iw.Write((byte)((expression ? 0x04 : 0) | (col["IsKey"] is bool && (bool)col["IsKey"] ? 0x08 : 0) | (renamed ? 0x20 : 0)));
                if (renamed) iw.Write(BVarChar((string)col["BaseColumnName"]));
            }
            Token(w, 0xA5, info.ToArray());
        }
        // Under FMTONLY the statement has still run and only its rows are withheld, whereas SQL
        // Server executes nothing and returns metadata only.
        if (_fmtOnly) return 0;
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < count; i++)
                WriteValue(w, kinds[i], nullable[i], row[i]);
        }
        return rows.Count;
    }

    // The column's kind from its declared type, else from its values: int, long, bit, float, datetime or string.
    static char Kind(string declared, List<object[]> rows, int i)
    {
        if (declared != null)
        {
            string t = declared.ToLowerInvariant();
            if (t.Contains("bigint")) return 'l';
            if (t.Contains("int")) return 'i';
            if (t.Contains("bit")) return 'b';
            if (t.Contains("float") || t.Contains("real") || t.Contains("double")) return 'f';
            if (t.Contains("date") || t.Contains("time")) return 'd';
            return 's';
        }
        char kind = 's';
        foreach (object[] row in rows)
        {
            if (row[i] is long)
                kind = (long)row[i] < int.MinValue || (long)row[i] > int.MaxValue ? 'l' : kind == 'l' ? 'l' : 'i';
            else if (row[i] is double) return 'f';
            else if (row[i] is string) return 's';
        }
        return kind;
    }

    // A nullable column's value has its length before it, a NOT NULL one (sent as a fixed type) has none.
    static void WriteValue(BinaryWriter w, char kind, bool nullable, object value)
    {
        if (value is DBNull)
        {
            if (kind == 's') w.Write(ulong.MaxValue);
            else w.Write((byte)0);
            return;
        }
        if (kind != 's' && nullable)
            w.Write(Sizes[Kinds.IndexOf(kind)]);
        switch (kind)
        {
            case 'i': w.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture)); break;
            case 'l': w.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture)); break;
            case 'b': w.Write((byte)(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0 ? 1 : 0)); break;
            case 'f': w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture)); break;
            case 'd':
                DateTime time = DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                w.Write((time.Date - Epoch).Days);
                w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
                break;
            default:
                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Write((ulong)text.Length);
                if (text.Length > 0)
                {
                    w.Write(text.Length);
                    w.Write(text);
                }
                w.Write(0);
                break;
        }
    }
}
