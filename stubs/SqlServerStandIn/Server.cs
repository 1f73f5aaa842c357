// Stand-in for SQL Server, used only to run the project here: answers the TDS 7.4 messages Mono's
// System.Data.SqlClient sends (PRELOGIN without encryption, LOGIN7, SQL batches, sp_executesql RPCs)
// on 127.0.0.1, and computes every answer with the SQLite engine in Engine.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class Server : IDisposable
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // LCID 0x0409, sort 52 (code page 1252)
        readonly Engine engine;
        readonly string database;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;

        public int Port { get; private set; }

        // seedSql: T-SQL script (CREATE TABLE, INSERT ...) run once into the in-memory database;
        // database: the name DB_NAME() gives when the login names no Initial Catalog.
        public Server(string seedSql, string database)
        {
            this.database = database;
            engine = new Engine(seedSql, database);
        }

        // Listens on 127.0.0.1:port; port 0 picks a free port, then read Port.
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (listener != null) listener.Stop();
            lock (clients) { foreach (TcpClient c in clients) c.Close(); clients.Clear(); }
        }

        public void Dispose() { Stop(); engine.Dispose(); }

        void Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); } catch (Exception) { return; }
                lock (clients) clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            var session = new Session { Database = database };
            session.Reset();
            int packetSize = 4096;
            try
            {
                NetworkStream ns = client.GetStream();
                byte type, status;
                byte[] msg;
                while ((msg = Read(ns, out type, out status)) != null)
                {
                    // Any packet status with bit 0x08 or 0x10 set goes through the same
                    // Session.Reset, so a reset that keeps the transaction and a full reset are
                    // treated alike here, while SQL Server treats them differently.
                    if ((status & 0x18) != 0) session.Reset(); // RESETCONNECTION of a pooled connection
                    var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    switch (type)
                    {
                        case 0x12: PreLogin(w); break;
                        case 0x10: packetSize = Login(msg, session, w); break;
                        case 0x01:
                            string text = Encoding.Unicode.GetString(msg, BitConverter.ToInt32(msg, 0), msg.Length - BitConverter.ToInt32(msg, 0));
                            Results(w, engine.Run(session, text, null, null), false);
                            break;
                        case 0x03: Rpc(msg, session, w); break;
                        case 0x06: Done(w, 0xFD, 0x0020, 0, 0); break; // attention: nothing runs in the background
                        // Message types other than the five above, such as bulk load or
                        // transaction-manager requests, get only error 40000 and a failed DONE
                        // here, while SQL Server carries them out.
                        default: Error(w, 40000, "The stand-in does not answer TDS message type " + type + "."); Done(w, 0xFD, 0x0002, 0, 0); break;
                    }
                    Send(ns, ((MemoryStream)w.BaseStream).ToArray(), packetSize);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        // Reads one message, joining packets until the end-of-message bit.
        static byte[] Read(NetworkStream ns, out byte type, out byte status)
        {
            var body = new MemoryStream();
            var head = new byte[8];
            type = status = 0;
            bool first = true;
            while (true)
            {
                if (!Fill(ns, head, 8)) return null;
                if (first) { type = head[0]; status = head[1]; first = false; }
                var data = new byte[(head[2] << 8 | head[3]) - 8];
                if (!Fill(ns, data, data.Length)) return null;
                body.Write(data, 0, data.Length);
                if ((head[1] & 0x01) != 0) return body.ToArray();
            }
        }

        static bool Fill(NetworkStream ns, byte[] buf, int n)
        {
            for (int got = 0, r; got < n; got += r)
                if ((r = ns.Read(buf, got, n - got)) <= 0) return false;
            return true;
        }

        // Sends a reply (type 4), split at the negotiated packet size.
        static void Send(NetworkStream ns, byte[] data, int packetSize)
        {
            int at = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(packetSize - 8, data.Length - at);
                bool last = at + n == data.Length;
                var p = new byte[n + 8];
                p[0] = 0x04; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
                Buffer.BlockCopy(data, at, p, 8, n);
                ns.Write(p, 0, p.Length);
                at += n;
            } while (at < data.Length);
        }

        // VERSION 12.0.2000, ENCRYPTION 2 (not supported: the client then logs in without TLS), INSTOPT, THREADID, MARS.
        static void PreLogin(BinaryWriter w)
        {
            // The version 12.0.2000 and the other prelogin answers are fixed here, while SQL
            // Server reports its own build and settings.
            byte[][] values = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                w.Write((byte)i); w.Write((byte)(offset >> 8)); w.Write((byte)offset); w.Write((byte)0); w.Write((byte)values[i].Length);
                offset += values[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] v in values) w.Write(v);
        }

        static string LoginText(byte[] m, int at)
        {
            return Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
        }

        // Any user and password are accepted; the database and language come from the login.
        static int Login(byte[] m, Session s, BinaryWriter w)
        {
            int packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(m, 8)));
            s.Language = LoginText(m, 64);
            string db = LoginText(m, 68);
            if (db != "") s.Database = db;
            s.Reset();
            var ack = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            // The TDS version 7.4 and the server version are fixed here whatever the client asked
            // for, while SQL Server answers with the version it actually negotiated and its own
            // build.
            ack.Write((byte)1); ack.Write(new byte[] { 0x74, 0, 0, 4 }); BVarChar(ack, "Microsoft SQL Server"); ack.Write(new byte[] { 12, 0, 0x07, 0xD0 });
            Token(w, 0xAD, ((MemoryStream)ack.BaseStream).ToArray());
            EnvChange(w, 1, s.Database, "master");
            var coll = new MemoryStream();
            coll.WriteByte(7); coll.WriteByte(5); coll.Write(Collation, 0, 5); coll.WriteByte(0);
            // Every login is given the one collation held in Collation, while SQL Server reports
            // the collation of the chosen database.
            Token(w, 0xE3, coll.ToArray());
            EnvChange(w, 2, s.Language == "" ? "us_english" : s.Language, "");
            EnvChange(w, 4, packetSize.ToString(), "4096");
            Done(w, 0xFD, 0, 0, 0);
            return packetSize;
        }

        // sp_executesql: parameter 1 is the statement, 2 the declarations, then the named values.
        void Rpc(byte[] m, Session s, BinaryWriter w)
        {
            int p = BitConverter.ToInt32(m, 0);
            int nameLen = BitConverter.ToUInt16(m, p); p += 2;
            // A procedure sent by ID is run only for ID 10, sp_executesql; any other ID or any
            // procedure name other than sp_executesql becomes error 2812 here, while SQL Server
            // also runs the other special procedures, such as those for prepared statements.
            string proc = nameLen == 0xFFFF ? (BitConverter.ToUInt16(m, p) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(m, p)) : Encoding.Unicode.GetString(m, p, nameLen * 2);
            p += nameLen == 0xFFFF ? 2 : nameLen * 2;
            p += 2; // option flags
            var args = new List<KeyValuePair<string, object>>();
            while (p < m.Length)
            {
                string name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
                p += 1 + m[p] * 2 + 1; // name, status flags
                args.Add(new KeyValuePair<string, object>(name, Value(m, ref p)));
            }
            List<Result> results;
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                results = new List<Result> { new Result { ErrorNumber = 2812, ErrorMessage = "Could not find stored procedure '" + proc + "'." } };
            else results = engine.Run(s, args.Count > 0 ? args[0].Value as string ?? "" : "", args.Count > 1 ? args[1].Value as string : null,
                args.GetRange(Math.Min(2, args.Count), Math.Max(0, args.Count - 2)));
            Results(w, results, true);
        }

        // Reads one RPC parameter value (TYPE_INFO + data) of the types the client sends.
        static object Value(byte[] m, ref int p)
        {
            byte t = m[p++];
            if (t == 0xE7 || t == 0xEF || t == 0xA7 || t == 0xAF)
            {
                int max = BitConverter.ToUInt16(m, p); p += 2 + 5;
                Encoding enc = t == 0xE7 || t == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252);
                if (max != 0xFFFF)
                {
                    int n = BitConverter.ToUInt16(m, p); p += 2;
                    if (n == 0xFFFF) return DBNull.Value;
                    p += n;
                    return enc.GetString(m, p - n, n);
                }
                ulong total = BitConverter.ToUInt64(m, p); p += 8;
                if (total == ulong.MaxValue) return DBNull.Value;
                var sb = new MemoryStream();
                for (int n; (n = BitConverter.ToInt32(m, p)) > 0; p += n) { p += 4; sb.Write(m, p, n); }
                p += 4;
                return enc.GetString(sb.ToArray());
            }
            int len = m[p++], prec = 0, scale = 0;
            if (t == 0x6C || t == 0x6A) { prec = m[p++]; scale = m[p++]; }
            int vl = m[p++];
            int at = p;
            p += vl;
            if (vl == 0) return DBNull.Value;
            switch (t)
            {
                case 0x26: return vl == 1 ? m[at] : vl == 2 ? BitConverter.ToInt16(m, at) : vl == 4 ? BitConverter.ToInt32(m, at) : (object)BitConverter.ToInt64(m, at);
                case 0x68: return m[at] != 0;
                case 0x6D: return vl == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                case 0x6E: return vl == 4 ? BitConverter.ToInt32(m, at) / 10000m : ((long)BitConverter.ToInt32(m, at) << 32 | BitConverter.ToUInt32(m, at + 4)) / 10000m;
                case 0x6F:
                    return vl == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(m, at)).AddMinutes(BitConverter.ToUInt16(m, at + 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(m, at + 4) * 10 / 3.0));
                case 0x6C: case 0x6A:
                    var b = new byte[12];
                    Buffer.BlockCopy(m, at + 1, b, 0, Math.Min(12, vl - 1));
                    return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), m[at] == 0, (byte)scale);
            }
            // Parameter types not handled above, for example uniqueidentifier, varbinary or the
            // date and time types added after datetime, throw here, while SQL Server accepts them.
            throw new NotSupportedException("TDS parameter type 0x" + t.ToString("X2"));
        }

        // Writes the results of a batch (DONE tokens) or of an RPC (DONEINPROC, RETURNSTATUS, DONEPROC).
        static void Results(BinaryWriter w, List<Result> results, bool rpc)
        {
            bool failed = false;
            for (int i = 0; i < results.Count; i++)
            {
                Result r = results[i];
                if (r.ErrorNumber != 0)
                {
                    Error(w, r.ErrorNumber, r.ErrorMessage);
                    failed = true;
                    break;
                }
                if (r.Columns != null) Rows(w, r);
                ushort more = (ushort)(rpc || i < results.Count - 1 ? 0x01 : 0);
                Done(w, rpc ? (byte)0xFF : (byte)0xFD, (ushort)(more | (r.Count.HasValue ? 0x10 : 0)), (ushort)(r.Columns != null ? 0xC1 : 0), r.Count ?? 0);
            }
            if (rpc)
            {
                w.Write((byte)0x79); w.Write(failed ? 1 : 0);
                Done(w, 0xFE, (ushort)(failed ? 0x02 : 0), 0, 0);
            }
            else if (failed || results.Count == 0) Done(w, 0xFD, (ushort)(failed ? 0x02 : 0), 0, 0);
        }

        static void Rows(BinaryWriter w, Result r)
        {
            w.Write((byte)0x81); w.Write((ushort)r.Columns.Count);
            var plp = new bool[r.Columns.Count];
            for (int i = 0; i < r.Columns.Count; i++)
            {
                Col c = r.Columns[i];
                w.Write(0); w.Write((ushort)0x0001); // user type, flags: nullable
                switch (c.Kind)
                {
                    case Kind.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                    case Kind.SmallInt: w.Write((byte)0x26); w.Write((byte)2); break;
                    case Kind.TinyInt: w.Write((byte)0x26); w.Write((byte)1); break;
                    case Kind.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                    case Kind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                    case Kind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                    case Kind.Money: w.Write((byte)0x6E); w.Write((byte)8); break;
                    case Kind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                    case Kind.Decimal: w.Write((byte)0x6C); w.Write(DecLen(c.Precision)); w.Write((byte)c.Precision); w.Write((byte)c.Scale); break;
                    default:
                        foreach (object[] row in r.Rows) plp[i] |= row[i] is string && ((string)row[i]).Length > 4000;
                        // Every column kind not listed above is described as nvarchar, with the
                        // fixed collation, whatever type the data had; a real server describes
                        // varchar, char and other types as they are declared.
                        w.Write((byte)0xE7); w.Write((ushort)(plp[i] ? 0xFFFF : 8000)); w.Write(Collation);
                        break;
                }
                BVarChar(w, c.Name);
            }
            foreach (object[] row in r.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    object v = row[i];
                    Col c = r.Columns[i];
                    bool isNull = v is DBNull;
                    switch (c.Kind)
                    {
                        case Kind.NVarChar:
                            byte[] s = isNull ? null : Encoding.Unicode.GetBytes((string)v);
                            if (plp[i])
                            {
                                if (isNull) { w.Write(ulong.MaxValue); break; }
                                w.Write((ulong)s.Length);
                                if (s.Length > 0) { w.Write(s.Length); w.Write(s); }
                                w.Write(0);
                            }
                            else if (isNull) w.Write((ushort)0xFFFF);
                            else { w.Write((ushort)s.Length); w.Write(s); }
                            break;
                        case Kind.Decimal:
                            if (isNull) { w.Write((byte)0); break; }
                            byte n = DecLen(c.Precision);
                            decimal d = (decimal)v;
                            int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * Pow10(c.Scale)));
                            w.Write(n); w.Write((byte)(d < 0 ? 0 : 1));
                            for (int k = 0; k < (n - 1) / 4; k++) w.Write(k < 3 ? bits[k] : 0);
                            break;
                        default:
                            if (isNull) { w.Write((byte)0); break; }
                            switch (c.Kind)
                            {
                                case Kind.Int: w.Write((byte)4); w.Write((int)v); break;
                                case Kind.SmallInt: w.Write((byte)2); w.Write((short)v); break;
                                case Kind.TinyInt: w.Write((byte)1); w.Write((byte)v); break;
                                case Kind.BigInt: w.Write((byte)8); w.Write((long)v); break;
                                case Kind.Bit: w.Write((byte)1); w.Write((bool)v ? (byte)1 : (byte)0); break;
                                case Kind.Float: w.Write((byte)8); w.Write((double)v); break;
                                case Kind.Money:
                                    long cents = (long)decimal.Round((decimal)v * 10000m);
                                    w.Write((byte)8); w.Write((int)(cents >> 32)); w.Write((uint)cents);
                                    break;
                                case Kind.DateTime:
                                    DateTime t = (DateTime)v;
                                    uint ticks = (uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3);
                                    int days = (t.Date - new DateTime(1900, 1, 1)).Days;
                                    if (ticks >= 25920000) { ticks = 0; days++; }
                                    w.Write((byte)8); w.Write(days); w.Write(ticks);
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        static byte DecLen(int precision) { return (byte)(precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17); }

        static decimal Pow10(int n) { decimal r = 1; while (n-- > 0) r *= 10; return r; }

        static void Error(BinaryWriter w, int number, string message)
        {
            var e = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            // State is always 1 and class always 16, and the server name and line number below are
            // fixed, while SQL Server reports the real severity, server name and line of the
            // failing statement.
            e.Write(number); e.Write((byte)1); e.Write((byte)16);
            e.Write((ushort)message.Length); e.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(e, "StandIn"); BVarChar(e, ""); e.Write(1);
            Token(w, 0xAA, ((MemoryStream)e.BaseStream).ToArray());
        }

        static void Done(BinaryWriter w, byte token, ushort status, ushort cmd, long count)
        {
            w.Write(token); w.Write(status); w.Write(cmd); w.Write(count);
        }

        static void EnvChange(BinaryWriter w, byte type, string now, string old)
        {
            var e = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
            e.Write(type); BVarChar(e, now); BVarChar(e, old);
            Token(w, 0xE3, ((MemoryStream)e.BaseStream).ToArray());
        }

        static void Token(BinaryWriter w, byte token, byte[] body)
        {
            w.Write(token); w.Write((ushort)body.Length); w.Write(body);
        }

        static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s));
        }
    }
}
