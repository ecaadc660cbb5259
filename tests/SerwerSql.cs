/*
 * Starts a separate SQL server process on a free loopback port, with a new temporary data folder
 * and the sql/AO.sql script. It then points the program's static login settings at that server and
 * reopens the shared connection. Dispose closes that connection before it kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ExcelToSQLApplication.Controllers;
using ExcelToSQLApplication.Models;

namespace ExcelToSQLApplication.Tests
{
    /// <summary>
    /// The SQL Server stand-in from stubs/SqlServer on a free port with a new data folder and
    /// sql/AO.sql, and the program's connection pointed at it.
    /// </summary>
    public class SerwerSql : IDisposable
    {
        private readonly Process proces;

        public SerwerSql()
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // so the server process can bind it.
            TcpListener wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            int port = ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            string korzen = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder until it reaches one that holds a stubs
            // subfolder, so the paths below work from any build output depth.
            while (!Directory.Exists(Path.Combine(korzen, "stubs")))
                korzen = Path.GetDirectoryName(korzen.TrimEnd('/'));
            string serwer = Directory.GetFiles(Path.Combine(korzen, "stubs", "SqlServer", "bin"), "SqlServer.dll", SearchOption.AllDirectories).First();
            string dane = Path.Combine(Path.GetTempPath(), "sqlserver-" + Guid.NewGuid());
            proces = Process.Start(new ProcessStartInfo("dotnet", $"\"{serwer}\" {port} \"{dane}\" tester \"Hasło#1\" \"{Path.Combine(korzen, "sql", "AO.sql")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the server writes its first output line, so the connection below is not
            // opened before the process has printed anything.
            proces.StandardOutput.ReadLine();

            LoginModel.SQLserver = "tcp:127.0.0.1," + port;
            LoginModel.SQLdatabase = "Firma";
            LoginModel.loginSQL = "tester";
            LoginModel.passwordSQL = "Hasło#1";
            SQL.refreshSqlConnection();
        }

        public void Dispose()
        {
            SQL.SqlConnection.Close();
            proces.Kill();
        }
    }
}
