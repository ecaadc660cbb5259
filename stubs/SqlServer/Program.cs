// Stand-in for SQL Server (which can't run here): listens on 127.0.0.1, speaks enough of TDS 7.4
// for System.Data.SqlClient and NLog's database target, and hands every statement to SQLite.
// One database, one SQL login, no permissions. Not a product: a test and development double.
//
// Usage: SqlServer <port> <data folder> <login> <password> [script.sql ...]
// The data folder holds dbo.db (schema dbo) and AO.db (schema AO, attached). Scripts run at
// start, batch by batch (batches split on GO lines); a failing batch is reported and skipped.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("Usage: SqlServer <port> <data folder> <login> <password> [script.sql ...]");
                return 2;
            }
            Baza baza = new Baza(args[1], args[2], args[3]);
            using (Sesja skrypt = new Sesja(baza, 50, "start", "master"))
            {
                foreach (string plik in args.Skip(4))
                {
                    foreach (string partia in Partie(File.ReadAllText(plik)))
                    {
                        try { skrypt.Wykonaj(partia, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)); }
                        catch (Exception e) { Console.Error.WriteLine(plik + ": " + e.Message); }
                    }
                }
            }
            TcpListener sluchacz = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            sluchacz.Start();
            Console.WriteLine("Nasłuchuje na 127.0.0.1:" + args[0]);
            int spid = 51;
            while (true)
            {
                TcpClient klient = sluchacz.AcceptTcpClient();
                int numer = spid++;
                new Thread(() => new Tds(klient, baza, numer).Obsluz()) { IsBackground = true }.Start();
            }
        }

        /// <summary>A script's batches: the text between lines that hold only GO.</summary>
        public static IEnumerable<string> Partie(string skrypt)
        {
            List<string> linie = new List<string>();
            foreach (string linia in skrypt.Replace("\r", "").Split('\n'))
            {
                if (linia.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                {
                    yield return string.Join("\n", linie);
                    linie.Clear();
                }
                else linie.Add(linia);
            }
            if (linie.Any(l => l.Trim() != "")) yield return string.Join("\n", linie);
        }
    }
}
