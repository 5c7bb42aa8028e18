// Stands in for SQL Server (LocalDB): writes the TDS answer tokens (ENVCHANGE, LOGINACK, ERROR,
// COLMETADATA, ROW, RETURNSTATUS, DONE*) that System.Data.SqlClient reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    public enum ColumnKind { TinyInt, SmallInt, Int, BigInt, Bit, Float, NVarChar, VarBinary }

    public class Column
    {
        public string Name;
        public ColumnKind Kind;
        public bool Plp; // sent as (MAX): a value longer than 8000 bytes
    }

    public class TokenWriter
    {
        public const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly MemoryStream _buffer = new MemoryStream();
        readonly BinaryWriter _w;

        public TokenWriter()
        {
            _w = new BinaryWriter(_buffer, Encoding.Unicode);
        }

        public byte[] ToArray() => _buffer.ToArray();

        public static byte[] BVarChar(string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text ?? "");
            byte[] result = new byte[bytes.Length + 1];
            result[0] = (byte)(bytes.Length / 2);
            bytes.CopyTo(result, 1);
            return result;
        }

        // newValue and oldValue come with their own length prefix.
        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            _w.Write((byte)0xE3);
            _w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            _w.Write(type);
            _w.Write(newValue);
            _w.Write(oldValue);
        }

        public void LoginAck()
        {
            // The program name and the version bytes are fixed here, where SQL Server reports its
            // own build.
            byte[] name = BVarChar("Microsoft SQL Server");
            _w.Write((byte)0xAD);
            _w.Write((ushort)(1 + 4 + name.Length + 4));
            _w.Write((byte)1);
            _w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            _w.Write(name);
            _w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        }

        public void Error(int number, string message, byte severity)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = BVarChar("127.0.0.1");
            byte[] procedure = BVarChar("");
            _w.Write((byte)0xAA);
            _w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + procedure.Length + 4));
            _w.Write(number);
            _w.Write((byte)1);
            _w.Write(severity);
            _w.Write((ushort)(text.Length / 2));
            _w.Write(text);
            _w.Write(server);
            _w.Write(procedure);
            _w.Write(1);
        }

        // command: the statement's TDS code (0xC1 SELECT, 0xC3 INSERT, 0xC4 DELETE, 0xC5 UPDATE);
        // the client takes its row count as rows affected only when it is not SELECT.
        public void Done(byte token, ushort status, long count, ushort command = 0)
        {
            _w.Write(token);
            _w.Write(status);
            _w.Write(command);
            _w.Write(count);
        }

        public void ReturnStatus(int value)
        {
            _w.Write((byte)0x79);
            _w.Write(value);
        }

        public void ColumnMetadata(IList<Column> columns)
        {
            _w.Write((byte)0x81);
            _w.Write((ushort)columns.Count);
            foreach (Column c in columns)
            {
                _w.Write(0);                // user type
                // Every column is declared nullable, and text and binary columns get length 8000
                // or MAX with one fixed collation. SQL Server instead sends each column's declared
                // type, length, collation and nullability.
                _w.Write((ushort)0x0009);   // nullable, updatable
                switch (c.Kind)
                {
                    case ColumnKind.NVarChar:
                        _w.Write((byte)0xE7);
                        _w.Write((ushort)(c.Plp ? 0xFFFF : 8000));
                        _w.Write(Collation);
                        break;
                    case ColumnKind.VarBinary:
                        _w.Write((byte)0xA5);
                        _w.Write((ushort)(c.Plp ? 0xFFFF : 8000));
                        break;
                    case ColumnKind.Bit:
                        _w.Write((byte)0x68);
                        _w.Write((byte)1);
                        break;
                    case ColumnKind.Float:
                        _w.Write((byte)0x6D);
                        _w.Write((byte)8);
                        break;
                    default:
                        _w.Write((byte)0x26);
                        _w.Write((byte)IntegerSize(c.Kind));
                        break;
                }
                _w.Write(BVarChar(c.Name));
            }
        }

        // values hold what SqlRunner converted for each column's kind, or null.
        public void Row(IList<Column> columns, object[] values)
        {
            _w.Write((byte)0xD1);
            for (int i = 0; i < columns.Count; i++)
            {
                object v = values[i];
                Column c = columns[i];
                switch (c.Kind)
                {
                    case ColumnKind.NVarChar:
                    case ColumnKind.VarBinary:
                        byte[] bytes = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                        if (c.Plp)
                        {
                            if (bytes == null) { _w.Write(ulong.MaxValue); break; }
                            _w.Write((ulong)bytes.Length);
                            if (bytes.Length > 0) { _w.Write(bytes.Length); _w.Write(bytes); }
                            _w.Write(0);
                        }
                        else if (bytes == null) _w.Write((ushort)0xFFFF);
                        else { _w.Write((ushort)bytes.Length); _w.Write(bytes); }
                        break;
                    case ColumnKind.Bit:
                        if (v == null) { _w.Write((byte)0); break; }
                        _w.Write((byte)1);
                        _w.Write((bool)v ? (byte)1 : (byte)0);
                        break;
                    case ColumnKind.Float:
                        if (v == null) { _w.Write((byte)0); break; }
                        _w.Write((byte)8);
                        _w.Write((double)v);
                        break;
                    default:
                        if (v == null) { _w.Write((byte)0); break; }
                        long n = (long)v;
                        int size = IntegerSize(c.Kind);
                        _w.Write((byte)size);
                        if (size == 1) _w.Write((byte)n);
                        else if (size == 2) _w.Write((short)n);
                        else if (size == 4) _w.Write((int)n);
                        else _w.Write(n);
                        break;
                }
            }
        }

        static int IntegerSize(ColumnKind kind)
        {
            return kind == ColumnKind.TinyInt ? 1 : kind == ColumnKind.SmallInt ? 2 : kind == ColumnKind.Int ? 4 : 8;
        }
    }
}
