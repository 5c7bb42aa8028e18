// Stands in for SQL Server (LocalDB): one client connection. Reads TDS messages (PRELOGIN, LOGIN7,
// SQL batch, RPC sp_executesql, transaction manager, attention) and answers them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransactionManager = 0x0E,
            Login7 = 0x10, PreLogin = 0x12;

        readonly TcpClient _client;
        readonly Stream _stream;
        readonly Databases _databases;
        int _packetSize = 4096;
        SqlRunner _runner;

        public TdsSession(TcpClient client, Databases databases)
        {
            _client = client;
            _stream = client.GetStream();
            _databases = databases;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    Send(Answer(type, message));
                }
            }
            catch (IOException) { }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally
            {
                _runner?.Dispose();
                _client.Close();
            }
        }

        byte[] Answer(byte type, byte[] message)
        {
            if (type == PreLogin) return PreLoginAnswer();
            var tokens = new TokenWriter();
            try
            {
                Dispatch(type, message, tokens);
            }
            catch (SqlError e)
            {
                tokens = new TokenWriter();
                tokens.Error(e.Number, e.Message, 16);
                tokens.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0);
            }
            return tokens.ToArray();
        }

        void Dispatch(byte type, byte[] message, TokenWriter tokens)
        {
            switch (type)
            {
                case Login7: LogIn(message, tokens); break;
                case SqlBatch:
                    {
                        int at = SkipAllHeaders(message);
                        string sql = Encoding.Unicode.GetString(message, at, message.Length - at);
                        _runner.Run(sql, new Dictionary<string, object>(), tokens, false);
                        break;
                    }
                case Rpc: RunRpc(message, tokens); break;
                case TransactionManager: RunTransactionRequest(message, tokens); break;
                case Attention: tokens.Done(TokenWriter.DoneToken, TokenWriter.DoneAttention, 0); break;
                default: throw new InvalidDataException("TDS message type " + type + " is not handled");
            }
        }

        // PRELOGIN answer: version, encryption not supported, no instance, no thread id, no MARS.
        static byte[] PreLoginAnswer()
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            var head = new MemoryStream();
            var data = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                head.WriteByte((byte)i);
                head.WriteByte((byte)(offset >> 8));
                head.WriteByte((byte)offset);
                head.WriteByte(0);
                head.WriteByte((byte)options[i].Length);
                data.Write(options[i], 0, options[i].Length);
                offset += options[i].Length;
            }
            head.WriteByte(0xFF);
            data.WriteTo(head);
            return head.ToArray();
        }

        void LogIn(byte[] login, TokenWriter tokens)
        {
            // Only the packet size and the database name are read from LOGIN7. The user name and
            // password are never checked, so any login succeeds once the database opens, unlike
            // SQL Server, which authenticates the login.
            int requestedSize = BitConverter.ToInt32(login, 8);
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), 2 * BitConverter.ToUInt16(login, 70));
            try
            {
                _runner = new SqlRunner(_databases.Open(database));
            }
            catch (SqlError e)
            {
                tokens.Error(e.Number, e.Message, 11);
                tokens.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0);
                return;
            }
            tokens.EnvChange(1, TokenWriter.BVarChar(database), TokenWriter.BVarChar("master"));
            tokens.EnvChange(7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
            tokens.EnvChange(4, TokenWriter.BVarChar(requestedSize.ToString(CultureInfo.InvariantCulture)), TokenWriter.BVarChar(_packetSize.ToString(CultureInfo.InvariantCulture)));
            tokens.LoginAck();
            tokens.Done(TokenWriter.DoneToken, 0, 0);
            _packetSize = requestedSize;
        }

        // RPC: only sp_executesql (by id 10 or by name); its first parameter is the statement,
        // the second the declarations, the rest the values.
        void RunRpc(byte[] message, TokenWriter tokens)
        {
            var reader = new BinaryReader(new MemoryStream(message));
            reader.BaseStream.Position = SkipAllHeaders(message);
            int nameLength = reader.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? (reader.ReadUInt16() == 10 ? "sp_executesql" : "?")
                : Encoding.Unicode.GetString(reader.ReadBytes(2 * nameLength));
            reader.ReadUInt16(); // option flags
            if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                // Procedures sent by another id, such as sp_prepexec, are also reported here as
                // not found, unlike SQL Server, which runs them.
                tokens.Error(2812, $"Could not find stored procedure '{procedure}'.", 16);
                tokens.Done(TokenWriter.DoneProcToken, TokenWriter.DoneError, 0);
                return;
            }
            var values = new List<KeyValuePair<string, object>>();
            while (reader.BaseStream.Position < message.Length)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadByte()));
                reader.ReadByte(); // status flags
                values.Add(new KeyValuePair<string, object>(name, ParameterReader.Read(reader)));
            }
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 2; i < values.Count; i++)
            {
                parameters[values[i].Key] = values[i].Value;
            }
            _runner.Run((string)values[0].Value, parameters, tokens, true);
        }

        // Transaction manager requests: 5 begin, 7 commit, 8 rollback.
        void RunTransactionRequest(byte[] message, TokenWriter tokens)
        {
            int request = BitConverter.ToUInt16(message, SkipAllHeaders(message));
            // Every transaction gets descriptor 1 here, while SQL Server gives each transaction
            // its own descriptor.
            byte[] descriptor = BitConverter.GetBytes(1L);
            byte[] withDescriptor = new byte[9];
            withDescriptor[0] = 8;
            Array.Copy(descriptor, 0, withDescriptor, 1, 8);
            switch (request)
            {
                case 5:
                    _runner.Execute("BEGIN");
                    tokens.EnvChange(8, withDescriptor, new byte[] { 0 });
                    break;
                case 7:
                    _runner.Execute("COMMIT");
                    tokens.EnvChange(9, new byte[] { 0 }, withDescriptor);
                    break;
                case 8:
                    _runner.Execute("ROLLBACK");
                    tokens.EnvChange(10, new byte[] { 0 }, withDescriptor);
                    break;
                default:
                    // Save points, promotion and distributed requests all end here with error
                    // 8525, while SQL Server handles at least save points through this request.
                    throw new SqlError(8525, "Distributed transactions are not supported.");
            }
            tokens.Done(TokenWriter.DoneToken, 0, 0);
        }

        static int SkipAllHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        // Joins the packets of one message; null when the client has gone.
        byte[] ReadMessage(out byte type)
        {
            var message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFully(header, 8)) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadFully(body, body.Length)) return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        bool ReadFully(byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int read = _stream.Read(buffer, done, count - done);
                if (read == 0) return false;
                done += read;
            }
            return true;
        }

        void Send(byte[] payload)
        {
            int room = _packetSize - 8;
            int packetId = 1;
            int at = 0;
            do
            {
                int length = Math.Min(room, payload.Length - at);
                bool last = at + length == payload.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = (byte)packetId++;
                Array.Copy(payload, at, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                at += length;
            } while (at < payload.Length);
            _stream.Flush();
        }
    }

    // Decodes one RPC parameter value (TYPE_INFO then the value) into what SQLite takes.
    static class ParameterReader
    {
        public static object Read(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x26: // INTN
                    {
                        r.ReadByte();
                        int n = r.ReadByte();
                        if (n == 0) return null;
                        return n == 1 ? r.ReadByte() : n == 2 ? r.ReadInt16() : n == 4 ? r.ReadInt32() : r.ReadInt64();
                    }
                case 0x68: // BITN
                    r.ReadByte();
                    return r.ReadByte() == 0 ? null : (object)(long)r.ReadByte();
                case 0x6D: // FLTN
                    {
                        r.ReadByte();
                        int n = r.ReadByte();
                        return n == 0 ? null : n == 4 ? r.ReadSingle() : (object)r.ReadDouble();
                    }
                case 0x6F: // DATETIMEN
                    {
                        r.ReadByte();
                        int n = r.ReadByte();
                        if (n == 0) return null;
                        DateTime time = n == 4
                            ? new DateTime(1900, 1, 1).AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16())
                            : new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() * 10 / 3.0);
                        return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    {
                        r.ReadByte();
                        r.ReadByte();
                        int scale = r.ReadByte();
                        int n = r.ReadByte();
                        if (n == 0) return null;
                        bool positive = r.ReadByte() == 1;
                        byte[] magnitude = r.ReadBytes(n - 1);
                        var value = new System.Numerics.BigInteger(magnitude, isUnsigned: true);
                        // The decimal becomes a double, so digits beyond double precision are
                        // lost, unlike SQL Server, which keeps the exact value.
                        double number = (double)value / Math.Pow(10, scale);
                        return positive ? number : -number;
                    }
                case 0x24: // GUID
                    {
                        r.ReadByte();
                        int n = r.ReadByte();
                        return n == 0 ? null : new Guid(r.ReadBytes(16)).ToString();
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                    {
                        int max = r.ReadUInt16();
                        r.ReadBytes(5);
                        byte[] bytes = ReadSized(r, max);
                        return bytes == null ? null : Encoding.Unicode.GetString(bytes);
                    }
                case 0xA7: // BIGVARCHAR
                case 0xAF: // BIGCHAR
                    {
                        int max = r.ReadUInt16();
                        r.ReadBytes(5);
                        byte[] bytes = ReadSized(r, max);
                        return bytes == null ? null : Encoding.Latin1.GetString(bytes);
                    }
                case 0xA5: // BIGVARBINARY
                case 0xAD: // BIGBINARY
                    return ReadSized(r, r.ReadUInt16());
                default:
                    // Other parameter types, such as DATE, DATETIME2, TIME or MONEY, are refused
                    // here, although SQL Server accepts them.
                    throw new SqlError(8016, $"Parameter type 0x{type:X2} is not supported by the stand-in.");
            }
        }

        // A 2-byte length, or a PLP stream when the declared length is 0xFFFF; null for NULL.
        static byte[] ReadSized(BinaryReader r, int max)
        {
            if (max != 0xFFFF)
            {
                int n = r.ReadUInt16();
                return n == 0xFFFF ? null : r.ReadBytes(n);
            }
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            var all = new MemoryStream();
            int chunk;
            while ((chunk = r.ReadInt32()) != 0)
            {
                all.Write(r.ReadBytes(chunk), 0, chunk);
            }
            return all.ToArray();
        }
    }
}
