// Stands in for SQL Server (LocalDB): listens on 127.0.0.1, answers System.Data.SqlClient over TDS
// and runs each database's SQL on its own SQLite file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        // Usage: SqlServer [port] [data folder] [schema folder]
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14330;
            string dataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : "sqldata");
            string schemaFolder = Path.GetFullPath(args.Length > 2 ? args[2] : "sql");
            Directory.CreateDirectory(dataFolder);
            var databases = new Databases(dataFolder, schemaFolder);
            // Every database with a script is there from the start, so its file can be filled beside the server.
            foreach (string script in Directory.GetFiles(schemaFolder, "*.sql"))
                databases.Open(Path.GetFileNameWithoutExtension(script)).Dispose();

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, data {dataFolder}, schema {schemaFolder}");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var thread = new Thread(() => new TdsSession(client, databases).Run()) { IsBackground = true };
                thread.Start();
            }
        }
    }
}
