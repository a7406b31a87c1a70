// Stand-in, not SQL Server: a loopback TDS server that hands each query on to an in-memory SQLite
// database. It answers PRELOGIN without encryption, takes any login, runs SQL batches and
// sp_executesql RPCs (int and nvarchar parameters) and sends results back as nvarchar(max)
// columns; a SQLite error goes back as a TDS ERROR. Usage: SqlServer <port> <schema.sql> [data.sql ...]
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Stubs.SqlServer
{
    public static class Program
    {
        /// <summary>
        /// Every connection shares one in-memory SQLite database that starts from the loaded files.
        /// Nothing outlives the process, unlike a SQL Server database.
        /// </summary>
        private static readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public static void Main(string[] args)
        {
            Db.Open();
            for (int i = 1; i < args.Length; i++)
            {
                using (SqliteCommand load = Db.CreateCommand())
                {
                    load.CommandText = Rewriter.Statements(File.ReadAllText(args[i]));
                    load.ExecuteNonQuery();
                }
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream s = client.GetStream();
                try
                {
                    byte[] message;
                    int type;
                    while ((message = Read(s, out type)) != null)
                    {
                        Tds o = new Tds();
                        switch (type)
                        {
                            case 0x12: // PRELOGIN: VERSION, ENCRYPTION (not supported), INSTOPT, MARS
                                o.Bytes(0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                                    15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00);
                                break;
                            // Any login is accepted and the same reply goes back whatever the
                            // LOGIN7 carries. SQL Server checks the credentials and fails a bad
                            // login.
                            case 0x10: // LOGIN7, whatever it says
                                Tds env = new Tds().Bytes(0x01).BVarChar("Music").BVarChar("master");
                                o.Bytes(0xE3).U16(env.Length).Add(env);
                                o.Bytes(0xE3, 8, 0, 0x07, 5).Bytes(Collation).Bytes(0);
                                Tds ack = new Tds().Bytes(0x01, 0x74, 0x00, 0x00, 0x04).BVarChar("SqlServer stand-in").Bytes(15, 0, 0x07, 0xD0);
                                o.Bytes(0xAD).U16(ack.Length).Add(ack);
                                o.Done(0xFD, 0, 0);
                                break;
                            case 0x01: // SQL batch: ALL_HEADERS, then the text
                                Run(o, Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0)), new List<KeyValuePair<string, object>>(), false);
                                break;
                            case 0x03:
                                Rpc(o, message);
                                break;
                            case 0x06: // attention
                                o.Done(0xFD, 0x20, 0);
                                break;
                            default:
                                return;
                        }
                        Send(s, o.ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>One message: its packets' payloads up to the one marked end of message.</summary>
        private static byte[] Read(Stream s, out int type)
        {
            MemoryStream all = new MemoryStream();
            byte[] head = new byte[8];
            type = 0;
            do
            {
                if (s.ReadAtLeast(head, 8, false) < 8)
                {
                    return null;
                }
                type = head[0];
                byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
                s.ReadExactly(body);
                all.Write(body);
            }
            while ((head[1] & 0x01) == 0);
            return all.ToArray();
        }

        private static void Send(Stream s, byte[] data)
        {
            const int most = 4096 - 8;
            byte id = 1;
            for (int at = 0; at == 0 || at < data.Length; at += most)
            {
                int n = Math.Min(most, data.Length - at);
                bool last = at + n >= data.Length;
                s.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x34, id++, 0 });
                s.Write(data, at, n);
            }
            s.Flush();
        }

        /// <summary>An RPC of sp_executesql: @stmt, @params, then the values.</summary>
        private static void Rpc(Tds o, byte[] m)
        {
            int p = BitConverter.ToInt32(m, 0);
            int nameLength = BitConverter.ToUInt16(m, p);
            p += 2;
            string proc = nameLength == 0xFFFF ? (BitConverter.ToUInt16(m, p) == 10 ? "sp_executesql" : "proc " + BitConverter.ToUInt16(m, p)) : Encoding.Unicode.GetString(m, p, nameLength * 2);
            p += nameLength == 0xFFFF ? 2 : nameLength * 2;
            p += 2;
            List<KeyValuePair<string, object>> ps = new List<KeyValuePair<string, object>>();
            while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
            {
                string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
                p += 1 + m[p] * 2 + 1;
                ps.Add(new KeyValuePair<string, object>(name, Value(m, ref p)));
            }
            // Only sp_executesql is run, and every other procedure name gets the not-found error.
            // SQL Server runs any stored procedure that exists.
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0)
            {
                o.Error("Could not find stored procedure '" + proc + "'.").Done(0xFE, 0x02, 0);
                return;
            }
            Run(o, (string)ps[0].Value, ps.GetRange(Math.Min(2, ps.Count), ps.Count - Math.Min(2, ps.Count)), true);
        }

        private static object Value(byte[] m, ref int p)
        {
            byte type = m[p++];
            switch (type)
            {
                case 0x26: // INTN
                    int n = m[p + 1];
                    p += 2 + n;
                    return n == 0 ? null : n == 1 ? m[p - 1] : n == 2 ? BitConverter.ToInt16(m, p - 2) : n == 4 ? BitConverter.ToInt32(m, p - 4) : (object)BitConverter.ToInt64(m, p - 8);
                case 0x38:
                    p += 4;
                    return BitConverter.ToInt32(m, p - 4);
                case 0xE7: // NVARCHAR, or nvarchar(max) as PLP chunks
                    int max = BitConverter.ToUInt16(m, p);
                    p += 2 + 5;
                    if (max != 0xFFFF)
                    {
                        int length = BitConverter.ToUInt16(m, p);
                        p += 2;
                        if (length == 0xFFFF)
                        {
                            return null;
                        }
                        p += length;
                        return Encoding.Unicode.GetString(m, p - length, length);
                    }
                    ulong total = BitConverter.ToUInt64(m, p);
                    p += 8;
                    if (total == ulong.MaxValue)
                    {
                        return null;
                    }
                    StringBuilder sb = new StringBuilder();
                    for (int chunk; (chunk = BitConverter.ToInt32(m, p)) != 0; p += chunk)
                    {
                        p += 4;
                        sb.Append(Encoding.Unicode.GetString(m, p, chunk));
                    }
                    p += 4;
                    return sb.ToString();
            }
            // Only int and nvarchar parameters are read. SQL Server accepts many more RPC
            // parameter types, but here any other type throws.
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }

        /// <summary>Runs the SQL on SQLite and writes its result sets, or its error.</summary>
        private static void Run(Tds o, string sql, List<KeyValuePair<string, object>> ps, bool rpc)
        {
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            lock (Db)
            {
                try
                {
                    using (SqliteCommand cmd = Db.CreateCommand())
                    {
                        cmd.CommandText = Rewriter.Rewrite(sql);
                        foreach (KeyValuePair<string, object> p in ps)
                        {
                            cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                        }
                        using (SqliteDataReader r = cmd.ExecuteReader())
                        {
                            do
                            {
                                int rows = 0;
                                if (r.FieldCount > 0)
                                {
                                    o.Bytes(0x81).U16(r.FieldCount);
                                    for (int i = 0; i < r.FieldCount; i++)
                                    {
                                        // Every column is declared nvarchar(max) and every value
                                        // is sent as its invariant-culture text, whatever its
                                        // SQLite type. SQL Server sends each column with its own
                                        // type, so a reader gets strings here where the real
                                        // server would give numbers.
                                        o.Bytes(0, 0, 0, 0, 0x01, 0x00, 0xE7, 0xFF, 0xFF).Bytes(Collation).BVarChar(r.GetName(i));
                                    }
                                    for (; r.Read(); rows++)
                                    {
                                        o.Bytes(0xD1);
                                        for (int i = 0; i < r.FieldCount; i++)
                                        {
                                            o.Plp(r.IsDBNull(i) ? null : Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture));
                                        }
                                    }
                                }
                                o.Done(done, 0x11, r.FieldCount > 0 ? rows : Math.Max(r.RecordsAffected, 0));
                            }
                            while (r.NextResult());
                        }
                    }
                }
                catch (SqliteException e)
                {
                    o.Error(e.Message);
                    done = 0;
                }
            }
            if (rpc)
            {
                o.Bytes(0x79, 0, 0, 0, 0).Done(0xFE, (ushort)(done == 0 ? 0x02 : 0), 0);
            }
            else
            {
                o.Done(0xFD, (ushort)(done == 0 ? 0x02 : 0), 0);
            }
        }
    }

    /// <summary>A TDS token stream being written, little-endian.</summary>
    public class Tds
    {
        private readonly MemoryStream m = new MemoryStream();

        public int Length => (int)m.Length;

        public byte[] ToArray() => m.ToArray();

        public Tds Bytes(params byte[] b)
        {
            m.Write(b);
            return this;
        }

        public Tds Add(Tds t) => Bytes(t.ToArray());

        public Tds U16(int v) => Bytes((byte)v, (byte)(v >> 8));

        public Tds BVarChar(string s) => Bytes((byte)s.Length).Bytes(Encoding.Unicode.GetBytes(s));

        public Tds Done(byte token, ushort status, long rows)
        {
            return Bytes(token).U16(status).U16(0xC1).Bytes(BitConverter.GetBytes(rows));
        }

        public Tds Plp(string s)
        {
            if (s == null)
            {
                return Bytes(BitConverter.GetBytes(ulong.MaxValue));
            }
            byte[] b = Encoding.Unicode.GetBytes(s);
            Bytes(BitConverter.GetBytes((ulong)b.Length));
            if (b.Length > 0)
            {
                Bytes(BitConverter.GetBytes(b.Length)).Bytes(b);
            }
            return Bytes(0, 0, 0, 0);
        }

        public Tds Error(string message)
        {
            Tds e = new Tds().Bytes(BitConverter.GetBytes(50000)).Bytes(1, 16).U16(message.Length).Bytes(Encoding.Unicode.GetBytes(message))
                .BVarChar("stand-in").BVarChar("").Bytes(1, 0, 0, 0);
            return Bytes(0xAA).U16(e.Length).Add(e);
        }
    }
}
