// Stand-in for SQL Server: the T-SQL the project sends, rewritten statement by statement for
// SQLite (Microsoft.Data.Sqlite), with variables, stored procedures and the few system
// functions and views the project reads.
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    class Baza
    {
        public readonly string Folder, Login, Haslo;

        public Baza(string folder, string login, string haslo)
        {
            Folder = Path.GetFullPath(folder);
            Login = login;
            Haslo = haslo;
            Directory.CreateDirectory(Folder);
        }
    }

    /// <summary>One result of a statement: a result set (Nazwy set) or a count of changed rows.</summary>
    class Wynik
    {
        public string[] Nazwy, Typy;
        public List<object[]> Wiersze = new List<object[]>();
        public int Zmienione;
    }

    class Token
    {
        public string Tekst;
        public char Rodzaj; // w word, b [name], s 'string', n number, v @var, g @@var, p punctuation
        public int Poz;
        public string Gora => Rodzaj == 'w' ? Tekst.ToUpperInvariant() : Tekst;
        public bool Jest(string slowo) => Rodzaj == 'w' && Tekst.Equals(slowo, StringComparison.OrdinalIgnoreCase);
    }

    class Sesja : IDisposable
    {
        readonly SqliteConnection polaczenie;
        readonly int spid;
        readonly string host, bazaDanych, uzytkownik;

        public Sesja(Baza baza, int spid, string host, string bazaDanych)
        {
            this.spid = spid;
            this.host = host;
            this.bazaDanych = bazaDanych;
            uzytkownik = baza.Login;
            polaczenie = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(baza.Folder, "dbo.db"), DefaultTimeout = 30, Pooling = false }.ToString());
            polaczenie.Open();
            // SQL Server's CHECKSUM over text depends on the collation and is not published: this
            // one is the stand-in's own (FNV-1a over the values), so its sums differ from SQL Server's.
            polaczenie.CreateFunction<int>("CHECKSUM", (Func<object[], int>)(wartosci =>
            {
                uint h = 2166136261;
                foreach (byte b in Encoding.UTF8.GetBytes(string.Join("\u0001", wartosci.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))))
                    h = (h ^ b) * 16777619;
                return (int)h;
            }), true);
            Sql("PRAGMA journal_mode=WAL");
            Sql("ATTACH DATABASE '" + Path.Combine(baza.Folder, "AO.db").Replace("'", "''") + "' AS AO");
            Sql("CREATE TABLE IF NOT EXISTS main.__procedury(nazwa TEXT PRIMARY KEY, parametry TEXT, tresc TEXT)");
        }

        public void Dispose() => polaczenie.Dispose();

        List<object[]> Sql(string sql, params (string, object)[] parametry)
        {
            using (SqliteCommand c = new SqliteCommand(sql, polaczenie))
            {
                foreach (var (nazwa, wartosc) in parametry) c.Parameters.AddWithValue(nazwa, wartosc ?? DBNull.Value);
                using (SqliteDataReader r = c.ExecuteReader())
                {
                    List<object[]> wiersze = new List<object[]>();
                    while (r.Read())
                    {
                        object[] w = new object[r.FieldCount];
                        r.GetValues(w);
                        wiersze.Add(w.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    return wiersze;
                }
            }
        }

        public static List<Token> Tokeny(string s)
        {
            List<Token> t = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int p = i;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int k = s.IndexOf("*/", i + 2); i = k < 0 ? s.Length : k + 2; continue; }
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
                {
                    int od = c == '\'' ? i : i + 1;
                    i = od + 1;
                    while (i < s.Length && !(s[i] == '\'' && (i + 1 >= s.Length || s[i + 1] != '\''))) i += s[i] == '\'' ? 2 : 1;
                    i++;
                    t.Add(new Token { Tekst = s.Substring(od, Math.Min(i, s.Length) - od), Rodzaj = 's', Poz = p });
                }
                else if (c == '[')
                {
                    // A bracketed name ends at the first ], so a ]] inside it is not read as an
                    // escaped bracket as SQL Server reads it.
                    int k = s.IndexOf(']', i);
                    t.Add(new Token { Tekst = s.Substring(i + 1, k - i - 1), Rodzaj = 'b', Poz = p });
                    i = k + 1;
                }
                else if (c == '"')
                {
                    // Double-quoted text is always an identifier here, with no "" escape, whatever
                    // QUOTED_IDENTIFIER is set to.
                    int k = s.IndexOf('"', i + 1);
                    t.Add(new Token { Tekst = s.Substring(i + 1, k - i - 1), Rodzaj = 'b', Poz = p });
                    i = k + 1;
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$'
                        || (char.IsDigit(c) && (s[i] == '.' || ((s[i] == '-' || s[i] == '+') && char.ToUpperInvariant(s[i - 1]) == 'E'))))) i++;
                    string tekst = s.Substring(p, i - p);
                    t.Add(new Token { Tekst = tekst, Poz = p, Rodzaj = tekst.StartsWith("@@") ? 'g' : tekst[0] == '@' ? 'v' : char.IsDigit(c) ? 'n' : 'w' });
                }
                else
                {
                    i += i + 1 < s.Length && "<>!".Contains(c) && "=>".Contains(s[i + 1]) ? 2 : 1;
                    t.Add(new Token { Tekst = s.Substring(p, i - p), Rodzaj = 'p', Poz = p });
                }
            }
            return t;
        }

        static readonly HashSet<string> Poczatki = new HashSet<string> { "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "GRANT", "DENY", "REVOKE", "DECLARE", "PRINT", "SELECT", "SET" };

        /// <summary>Splits a batch into statements: at ';', and where a new statement's keyword starts outside parentheses.</summary>
        static List<List<Token>> Instrukcje(List<Token> t)
        {
            List<List<Token>> lista = new List<List<Token>>();
            List<Token> biezaca = new List<Token>();
            int glebokosc = 0, przypadki = 0;
            foreach (Token k in t)
            {
                if (k.Jest("CASE")) przypadki++;
                if (k.Jest("END") && przypadki > 0) { przypadki--; biezaca.Add(k); continue; }
                bool procedura = biezaca.Count > 1 && biezaca[0].Jest("CREATE") && biezaca.Take(4).Any(x => x.Jest("PROC") || x.Jest("PROCEDURE"));
                if (!procedura && glebokosc == 0)
                {
                    // BEGIN and END are dropped as mere separators, so the statements inside a
                    // block run one after another, with none of SQL Server's grouping.
                    bool koniec = k.Tekst == ";" || k.Jest("BEGIN") || k.Jest("END") || k.Jest("GO");
                    bool nowa = k.Rodzaj == 'w' && Poczatki.Contains(k.Gora) && biezaca.Count > 0
                        && !(k.Jest("ALTER") && biezaca.Last().Jest("OR"))
                        && !(k.Jest("SELECT") && (biezaca[0].Jest("INSERT") && !biezaca.Any(x => x.Jest("VALUES")) || biezaca.Last().Jest("UNION") || biezaca.Last().Jest("ALL") || biezaca.Last().Jest("EXCEPT") || biezaca.Last().Jest("INTERSECT")))
                        && !(k.Jest("SET") && biezaca[0].Jest("UPDATE"))
                        && !((biezaca[0].Jest("GRANT") || biezaca[0].Jest("DENY") || biezaca[0].Jest("REVOKE")) && (biezaca.Count == 1 || biezaca.Last().Tekst == ","));
                    if (koniec || nowa)
                    {
                        if (biezaca.Count > 0) lista.Add(biezaca);
                        biezaca = new List<Token>();
                        if (koniec) continue;
                    }
                }
                if (k.Tekst == "(") glebokosc++;
                if (k.Tekst == ")") glebokosc--;
                biezaca.Add(k);
            }
            if (biezaca.Count > 0) lista.Add(biezaca);
            return lista;
        }

        /// <summary>Runs a batch. Each result set or count is added to wyniki; a failure throws.</summary>
        public void Wykonaj(string partia, Dictionary<string, object> zmienne, List<Wynik> wyniki = null)
        {
            foreach (List<Token> t in Instrukcje(Tokeny(partia)))
                Instrukcja(partia, t, zmienne, wyniki ?? new List<Wynik>());
        }

        public void WywolajProcedure(string nazwa, Dictionary<string, object> zmienne, List<Wynik> wyniki)
        {
            int i = 0;
            string klucz = NazwaProcedury(Nazwa(Tokeny(nazwa), ref i));
            List<object[]> wiersz = Sql("SELECT parametry, tresc FROM main.__procedury WHERE nazwa = @n", ("@n", klucz));
            if (wiersz.Count == 0) throw new InvalidOperationException("Could not find stored procedure '" + nazwa + "'.");
            foreach (string linia in ((string)wiersz[0][0]).Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = linia.Split('\t');
                if (!zmienne.ContainsKey(p[0]))
                    zmienne[p[0]] = p[1] == "" ? null : Skalar(Tokeny(p[1]), zmienne);
            }
            Wykonaj((string)wiersz[0][1], zmienne, wyniki);
        }

        static List<string> Nazwa(List<Token> t, ref int i)
        {
            List<string> czesci = new List<string> { t[i++].Tekst };
            while (i + 1 < t.Count && t[i].Tekst == ".") { czesci.Add(t[i + 1].Tekst); i += 2; }
            return czesci;
        }

        static string NazwaProcedury(List<string> czesci) =>
            ((czesci.Count > 1 ? czesci[czesci.Count - 2] : "dbo") + "." + czesci.Last()).ToLowerInvariant();

        static string Schemat(List<string> czesci) =>
            czesci.Count < 2 || czesci[czesci.Count - 2].Equals("dbo", StringComparison.OrdinalIgnoreCase) ? "main" : czesci[czesci.Count - 2];

        static List<List<Token>> Przecinki(List<Token> t, int od, int doo)
        {
            List<List<Token>> czesci = new List<List<Token>> { new List<Token>() };
            int g = 0;
            for (int i = od; i < doo; i++)
            {
                if (t[i].Tekst == "(") g++;
                if (t[i].Tekst == ")") g--;
                if (g == 0 && t[i].Tekst == ",") czesci.Add(new List<Token>());
                else czesci.Last().Add(t[i]);
            }
            return czesci;
        }

        void Instrukcja(string partia, List<Token> t, Dictionary<string, object> zm, List<Wynik> wyniki)
        {
            string k0 = t[0].Gora, k1 = t.Count > 1 ? t[1].Gora : "";
            // GRANT, DENY, REVOKE, PRINT and CREATE SCHEMA are accepted and do nothing: no
            // permission or schema is stored and PRINT sends no message, unlike SQL Server.
            if (k0 == "GRANT" || k0 == "DENY" || k0 == "REVOKE" || k0 == "PRINT" || (k0 == "CREATE" && k1 == "SCHEMA")) return;
            // SET options such as SET NOCOUNT ON are ignored; only SET @variable = expression
            // assigns.
            if (k0 == "SET" && (t.Count < 3 || t[1].Rodzaj != 'v')) return;
            if (k0 == "CREATE" && t.Take(4).Any(x => x.Jest("PROC") || x.Jest("PROCEDURE")))
            {
                ZapiszProcedure(partia, t);
                return;
            }
            if (k0 == "DECLARE")
            {
                foreach (List<Token> d in Przecinki(t, 1, t.Count))
                {
                    int rowna = d.FindIndex(x => x.Tekst == "=");
                    // Declared types are not kept: a variable holds whatever SQLite returns for
                    // its expression, where SQL Server would convert the value to the declared
                    // type.
                    zm[d[0].Tekst] = rowna < 0 ? null : Skalar(d.Skip(rowna + 1).ToList(), zm);
                }
                return;
            }
            if (k0 == "SET")
            {
                zm[t[1].Tekst] = Skalar(t.Skip(3).ToList(), zm);
                return;
            }
            if (k0 == "SELECT" && t.Count > 2 && t[1].Rodzaj == 'v' && t[2].Tekst == "=")
            {
                // SELECT @a = x, @b = y FROM ...: the last row's values go to the variables.
                int from = Enumerable.Range(1, t.Count - 1).FirstOrDefault(i => t[i].Jest("FROM") && t.Take(i).Count(x => x.Tekst == "(") == t.Take(i).Count(x => x.Tekst == ")"));
                if (from == 0) from = t.Count;
                List<List<Token>> przypisania = Przecinki(t, 1, from);
                List<Token> zapytanie = new List<Token> { t[0] };
                foreach (List<Token> p in przypisania)
                {
                    if (zapytanie.Count > 1) zapytanie.Add(new Token { Tekst = ",", Rodzaj = 'p' });
                    zapytanie.AddRange(p.Skip(2));
                }
                zapytanie.AddRange(t.Skip(from));
                Wynik w = Uruchom(zapytanie, zm);
                if (w.Wiersze.Count > 0)
                    for (int i = 0; i < przypisania.Count; i++) zm[przypisania[i][0].Tekst] = w.Wiersze.Last()[i];
                return;
            }
            wyniki.Add(Uruchom(t, zm));
        }

        void ZapiszProcedure(string partia, List<Token> t)
        {
            int i = t.FindIndex(x => x.Jest("PROC") || x.Jest("PROCEDURE")) + 1;
            string nazwa = NazwaProcedury(Nazwa(t, ref i));
            int jako = t.FindIndex(i, x => x.Jest("AS"));
            int od = i, doo = jako;
            if (od < doo && t[od].Tekst == "(") { od++; doo--; }
            StringBuilder parametry = new StringBuilder();
            foreach (List<Token> p in Przecinki(t, od, doo).Where(p => p.Count > 0))
            {
                int rowna = p.FindIndex(x => x.Tekst == "=");
                string domyslna = rowna < 0 ? "" : string.Join(" ", p.Skip(rowna + 1).Where(x => !x.Jest("OUTPUT") && !x.Jest("OUT") && !x.Jest("READONLY")).Select(x => x.Tekst));
                parametry.Append(p[0].Tekst).Append('\t').Append(domyslna).Append('\n');
            }
            Sql("INSERT OR REPLACE INTO main.__procedury VALUES (@n, @p, @t)", ("@n", nazwa), ("@p", parametry.ToString()), ("@t", partia.Substring(t[jako].Poz + 2)));
        }

        object Skalar(List<Token> wyrazenie, Dictionary<string, object> zm)
        {
            List<Token> t = new List<Token> { new Token { Tekst = "SELECT", Rodzaj = 'w' } };
            t.AddRange(wyrazenie);
            Wynik w = Uruchom(t, zm);
            return w.Wiersze.Count > 0 ? w.Wiersze[0][0] : null;
        }

        Wynik Uruchom(List<Token> t, Dictionary<string, object> zm)
        {
            // The temporary syscolumns table is rebuilt each time a statement names it.
            if (t.Any(x => x.Jest("syscolumns"))) OdswiezSyscolumns();
            using (SqliteCommand c = new SqliteCommand(Przepisz(t, 0, t.Count), polaczenie))
            {
                foreach (string v in t.Where(x => x.Rodzaj == 'v').Select(x => x.Tekst).Distinct())
                {
                    zm.TryGetValue(v, out object wartosc);
                    if (wartosc is bool b) wartosc = b ? 1 : 0;
                    if (wartosc is DateTime d) wartosc = d.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    c.Parameters.AddWithValue(v, wartosc ?? DBNull.Value);
                }
                using (SqliteDataReader r = c.ExecuteReader())
                {
                    Wynik w = new Wynik();
                    if (r.FieldCount == 0)
                    {
                        w.Zmienione = Math.Max(0, r.RecordsAffected);
                        return w;
                    }
                    w.Nazwy = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                    w.Typy = new string[r.FieldCount];
                    while (r.Read())
                    {
                        object[] wiersz = new object[r.FieldCount];
                        r.GetValues(wiersz);
                        w.Wiersze.Add(wiersz.Select(v => v is DBNull ? null : v).ToArray());
                        for (int k = 0; k < r.FieldCount; k++)
                            if (w.Typy[k] == null && !r.IsDBNull(k)) w.Typy[k] = r.GetDataTypeName(k);
                    }
                    return w;
                }
            }
        }

        /// <summary>T-SQL tokens t[od..doo) as SQLite text.</summary>
        string Przepisz(List<Token> t, int od, int doo)
        {
            StringBuilder s = new StringBuilder();
            for (int i = od; i < doo; i++)
            {
                Token k = t[i];
                bool funkcja = i + 1 < doo && t[i + 1].Tekst == "(";
                int koniec = funkcja ? Zamkniecie(t, i + 1) : i;
                string g = k.Gora;
                if (funkcja && g == "CONVERT")
                {
                    int przecinek = t.FindIndex(i + 2, x => x.Tekst == ",");
                    // CONVERT(type, value) becomes CAST(value AS type), so SQLite's cast rules
                    // apply: for example, text that is not a number casts to 0 instead of failing
                    // as it does in SQL Server.
                    s.Append("CAST(").Append(Przepisz(t, przecinek + 1, koniec)).Append(" AS ").Append(Przepisz(t, i + 2, przecinek)).Append(") ");
                    i = koniec;
                    continue;
                }
                if (funkcja && (g == "GETDATE" || g == "USER_NAME" || g == "HOST_NAME" || g == "DB_NAME" || g == "OBJECT_ID"))
                {
                    s.Append(g == "GETDATE" ? "strftime('%Y-%m-%d %H:%M:%f','now','localtime')"
                        : g == "OBJECT_ID" ? ObiektId(t[i + 2].Tekst.Trim('\'')) ?? "NULL"
                        : Tekst(g == "USER_NAME" ? uzytkownik : g == "HOST_NAME" ? host : bazaDanych)).Append(' ');
                    i = koniec;
                    continue;
                }
                if (k.Jest("IDENTITY") && funkcja)
                {
                    // [ID] [int] IDENTITY(1,1): the rowid column, which SQLite numbers itself.
                    s.Append("PRIMARY KEY AUTOINCREMENT ");
                    // The seed and increment inside IDENTITY(...) are skipped, so numbering
                    // follows SQLite's AUTOINCREMENT and not the given seed.
                    i = koniec;
                    continue;
                }
                // varchar(max) becomes varchar(-1). SQLite enforces no declared length, so
                // over-long values are stored whole where SQL Server would reject them.
                if (k.Jest("max") && i > od && t[i - 1].Tekst == "(") { s.Append("-1 "); continue; }
                if (k.Jest("ISNULL") && funkcja) { s.Append("IFNULL "); continue; }
                if ((k.Rodzaj == 'w' || k.Rodzaj == 'b') && k.Tekst.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < doo && t[i + 1].Tekst == ".") { s.Append("main "); continue; }
                if (k.Rodzaj == 'g' && g.Equals("@@SPID", StringComparison.OrdinalIgnoreCase)) { s.Append(spid).Append(' '); continue; }
                if (i + 1 < doo && t[i + 1].Jest("IDENTITY") && (k.Tekst.Equals("int", StringComparison.OrdinalIgnoreCase) || k.Tekst.Equals("bigint", StringComparison.OrdinalIgnoreCase))) { s.Append("INTEGER "); continue; }
                if (k.Rodzaj == 'b') { s.Append('"').Append(k.Tekst.Replace("\"", "\"\"")).Append("\" "); continue; }
                if (i == od && k.Jest("INSERT")) { i = Wstaw(t, i, doo, s); continue; }
                s.Append(k.Tekst).Append(' ');
            }
            return s.ToString();
        }

        static int Zamkniecie(List<Token> t, int otwarcie)
        {
            int g = 0;
            for (int i = otwarcie; i < t.Count; i++)
            {
                if (t[i].Tekst == "(") g++;
                if (t[i].Tekst == ")" && --g == 0) return i;
            }
            return t.Count - 1;
        }

        static string Tekst(string s) => "'" + s.Replace("'", "''") + "'";

        /// <summary>
        /// INSERT INTO t VALUES (...) without a column list: like SQL Server, the values fill the
        /// columns other than the IDENTITY one. Returns the last token index it wrote.
        /// </summary>
        int Wstaw(List<Token> t, int i, int doo, StringBuilder s)
        {
            s.Append("INSERT ");
            int j = i + 1;
            if (j < doo && t[j].Jest("INTO")) { s.Append("INTO "); j++; }
            int poczatek = j;
            List<string> czesci = Nazwa(t, ref j);
            s.Append(Przepisz(t, poczatek, j));
            if (j < doo && (t[j].Jest("VALUES") || t[j].Jest("SELECT")))
            {
                string schemat = Schemat(czesci), tabela = czesci.Last();
                List<object[]> ddl = Sql("SELECT sql FROM \"" + schemat + "\".sqlite_master WHERE type = 'table' AND name = @n COLLATE NOCASE", ("@n", tabela));
                if (ddl.Count > 0 && ((string)ddl[0][0]).Contains("AUTOINCREMENT"))
                {
                    List<object[]> kolumny = Sql("SELECT name FROM pragma_table_info(@n, @s) WHERE pk = 0", ("@n", tabela), ("@s", schemat));
                    s.Append("(").Append(string.Join(", ", kolumny.Select(k => "\"" + k[0] + "\""))).Append(") ");
                }
            }
            return j - 1;
        }

        string ObiektId(string nazwa)
        {
            int i = 0;
            List<string> czesci = Nazwa(Tokeny(nazwa), ref i);
            string schemat = Schemat(czesci);
            List<object[]> w = Sql("SELECT rowid FROM \"" + schemat + "\".sqlite_master WHERE type IN ('table', 'view') AND name = @n COLLATE NOCASE", ("@n", czesci.Last()));
            // Ids are the sqlite_master rowid, plus 100000 for schema AO (rowid 3 in AO gives
            // "100003"), and do not match SQL Server's object ids.
            return w.Count == 0 ? null : (Convert.ToInt64(w[0][0]) + (schemat == "main" ? 0 : 100000)).ToString();
        }

        /// <summary>syscolumns (id, name, xusertype, length) as a temporary table, built from the declared column types.</summary>
        void OdswiezSyscolumns()
        {
            Sql("CREATE TEMP TABLE IF NOT EXISTS syscolumns(id int, name varchar(128), xusertype int, length int)");
            Sql("DELETE FROM temp.syscolumns");
            foreach (string schemat in new[] { "main", "AO" })
                foreach (object[] tabela in Sql("SELECT name FROM \"" + schemat + "\".sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_\\_%' ESCAPE '\\'"))
                {
                    string id = ObiektId(schemat + "." + tabela[0]);
                    foreach (object[] kolumna in Sql("SELECT name, type FROM pragma_table_info(@n, @s)", ("@n", tabela[0]), ("@s", schemat)))
                    {
                        // Only the type names listed in the switch get a type code and length; any
                        // other, such as decimal or text, gets 0 and 0.
                        string typ = ((string)kolumna[1]).ToLowerInvariant().Replace(" ", "");
                        string podstawa = typ.Split('(')[0];
                        int n = typ.Contains('(') ? int.Parse(typ.Split('(', ')')[1].Split(',')[0]) : 0;
                        (int xtyp, int dlugosc) = podstawa switch
                        {
                            "int" or "integer" => (56, 4), "bigint" => (127, 8), "datetime" => (61, 8), "bit" => (104, 1),
                            "float" => (62, 8), "real" => (59, 4), "varchar" => (167, n), "char" => (175, n),
                            "nvarchar" => (231, n < 0 ? -1 : 2 * n), "nchar" => (239, 2 * n), _ => (0, 0)
                        };
                        Sql("INSERT INTO temp.syscolumns VALUES (@i, @n, @x, @d)", ("@i", id), ("@n", kolumna[0]), ("@x", xtyp), ("@d", dlugosc));
                    }
                }
        }
    }
}
