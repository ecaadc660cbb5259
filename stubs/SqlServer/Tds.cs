// Stand-in for SQL Server: the TDS 7.4 side of one client connection (PRELOGIN without
// encryption, LOGIN7, SQL batches, RPC calls of stored procedures).
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    class Parametr
    {
        public string Nazwa;
        public bool Wyjscie;
        public byte Typ;
        public int Dlugosc;
        public byte[] Kolacja;
        public object Wartosc;
    }

    class Tds
    {
        // Polish_CI_AS: LCID 0x415 (code page 1250), case-, kana- and width-insensitive.
        static readonly byte[] Kolacja = { 0x15, 0x04, 0xD0, 0x00, 0x00 };
        static readonly Encoding Ansi;

        static Tds()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Ansi = Encoding.GetEncoding(1250);
        }

        readonly TcpClient klient;
        readonly Stream strumien;
        readonly Baza baza;
        readonly int spid;
        int rozmiarPakietu = 4096;
        Sesja sesja;

        public Tds(TcpClient klient, Baza baza, int spid)
        {
            this.klient = klient;
            this.baza = baza;
            this.spid = spid;
            strumien = klient.GetStream();
        }

        public void Obsluz()
        {
            try
            {
                while (true)
                {
                    byte typ;
                    byte[] dane = Czytaj(out typ);
                    if (dane == null) break;
                    switch (typ)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login(dane)) return; break;
                        case 0x01: Partia(dane); break;
                        case 0x03: Rpc(dane); break;
                        case 0x06: Wyslij(Done(0xFD, 0x20, 0)); break;
                        default: throw new InvalidDataException("Nieznany pakiet TDS 0x" + typ.ToString("X2"));
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("SPID " + spid + ": " + e); }
            finally
            {
                sesja?.Dispose();
                klient.Close();
            }
        }

        byte[] Czytaj(out byte typ)
        {
            typ = 0;
            MemoryStream wiadomosc = new MemoryStream();
            byte[] naglowek = new byte[8];
            while (true)
            {
                if (!Wczytaj(naglowek)) return null;
                typ = naglowek[0];
                byte[] tresc = new byte[((naglowek[2] << 8) | naglowek[3]) - 8];
                if (!Wczytaj(tresc)) return null;
                wiadomosc.Write(tresc, 0, tresc.Length);
                if ((naglowek[1] & 0x01) != 0) return wiadomosc.ToArray();
            }
        }

        bool Wczytaj(byte[] bufor)
        {
            int przeczytane = 0;
            while (przeczytane < bufor.Length)
            {
                int n = strumien.Read(bufor, przeczytane, bufor.Length - przeczytane);
                if (n == 0) return false;
                przeczytane += n;
            }
            return true;
        }

        /// <summary>Sends a tabular response, split into packets of the negotiated size.</summary>
        void Wyslij(byte[] dane, byte typ = 0x04)
        {
            int porcja = rozmiarPakietu - 8, numer = 1;
            for (int od = 0; od == 0 || od < dane.Length; od += porcja)
            {
                int dlugosc = Math.Min(porcja, dane.Length - od);
                bool ostatni = od + dlugosc >= dane.Length;
                byte[] pakiet = new byte[dlugosc + 8];
                pakiet[0] = typ;
                pakiet[1] = (byte)(ostatni ? 1 : 0);
                pakiet[2] = (byte)(pakiet.Length >> 8);
                pakiet[3] = (byte)pakiet.Length;
                pakiet[4] = (byte)(spid >> 8);
                pakiet[5] = (byte)spid;
                pakiet[6] = (byte)numer++;
                Array.Copy(dane, od, pakiet, 8, dlugosc);
                strumien.Write(pakiet, 0, pakiet.Length);
                if (ostatni) break;
            }
        }

        void PreLogin()
        {
            // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS, terminator.
            byte[][] opcje = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            MemoryStream m = new MemoryStream();
            int przesuniecie = opcje.Length * 5 + 1;
            for (int i = 0; i < opcje.Length; i++)
            {
                m.Write(new byte[] { (byte)i, (byte)(przesuniecie >> 8), (byte)przesuniecie, 0, (byte)opcje[i].Length });
                przesuniecie += opcje[i].Length;
            }
            m.WriteByte(0xFF);
            foreach (byte[] o in opcje) m.Write(o);
            Wyslij(m.ToArray());
        }

        bool Login(byte[] d)
        {
            string Pole(int miejsce, bool haslo = false)
            {
                int od = BitConverter.ToUInt16(d, miejsce), znaki = BitConverter.ToUInt16(d, miejsce + 2);
                byte[] b = new byte[znaki * 2];
                Array.Copy(d, od, b, 0, b.Length);
                if (haslo)
                    for (int i = 0; i < b.Length; i++)
                    {
                        int x = b[i] ^ 0xA5;
                        b[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
                    }
                return Encoding.Unicode.GetString(b);
            }
            // The client's packet size is taken with only a lower bound of 512, while SQL Server
            // also keeps it within an upper limit of 32767.
            rozmiarPakietu = Math.Max(512, (int)BitConverter.ToUInt32(d, 8));
            string host = Pole(36), uzytkownik = Pole(40), haslo = Pole(44, true), bazaDanych = Pole(68);
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            // Only the single login and password held by baza are accepted; SQL Server checks
            // against its own logins.
            if (uzytkownik != baza.Login || haslo != baza.Haslo)
            {
                Blad(w, 18456, 14, "Login failed for user '" + uzytkownik + "'.");
                w.Write(Done(0xFD, 0x02, 0));
                Wyslij(m.ToArray());
                return false;
            }
            // An empty database name gives master here, while SQL Server uses the login's default
            // database.
            if (bazaDanych == "") bazaDanych = "master";
            sesja = new Sesja(baza, spid, host, bazaDanych);

            string program = "Microsoft SQL Server";
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + program.Length * 2));
            w.Write(new byte[] { 1, 0x74, 0, 0, 0x04 });
            BVarchar(w, program);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            EnvChange(w, 1, bazaDanych, "master");
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            w.Write(Kolacja);
            w.Write((byte)0);
            EnvChange(w, 4, rozmiarPakietu.ToString(), "4096");
            w.Write(Done(0xFD, 0, 0));
            Wyslij(m.ToArray());
            return true;
        }

        static void EnvChange(BinaryWriter w, byte typ, string nowa, string stara)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + (nowa.Length + stara.Length) * 2));
            w.Write(typ);
            BVarchar(w, nowa);
            BVarchar(w, stara);
        }

        static void BVarchar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        static byte[] Done(byte token, ushort status, long wiersze)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(wiersze);
            return m.ToArray();
        }

        static void Blad(BinaryWriter w, int numer, byte klasa, string tresc)
        {
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + tresc.Length * 2 + 1 + 1 + 4));
            w.Write(numer);
            w.Write((byte)1);
            w.Write(klasa);
            w.Write((ushort)tresc.Length);
            w.Write(Encoding.Unicode.GetBytes(tresc));
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(1);
        }

        /// <summary>
        /// Only the total length of ALL_HEADERS is read to skip it; its transaction descriptor and
        /// other headers are ignored.
        /// </summary>
        static int PominNaglowki(byte[] d) => BitConverter.ToInt32(d, 0);

        void Partia(byte[] d)
        {
            int od = PominNaglowki(d);
            string tekst = Encoding.Unicode.GetString(d, od, d.Length - od);
            Odpowiedz(0xFD, wyniki => sesja.Wykonaj(tekst, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), wyniki), null);
        }

        void Rpc(byte[] d)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(d));
            r.BaseStream.Position = PominNaglowki(d);
            int dlugosc = r.ReadUInt16();
            // A call by procedure number, which SqlClient uses for sp_executesql with
            // parameterized text commands, throws here, where SQL Server runs it.
            if (dlugosc == 0xFFFF) throw new NotSupportedException("RPC po numerze procedury " + r.ReadUInt16());
            string procedura = Encoding.Unicode.GetString(r.ReadBytes(dlugosc * 2));
            r.ReadUInt16();
            List<Parametr> parametry = new List<Parametr>();
            while (r.BaseStream.Position < d.Length)
            {
                Parametr p = new Parametr();
                p.Nazwa = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                p.Wyjscie = (r.ReadByte() & 0x01) != 0;
                p.Typ = r.ReadByte();
                p.Wartosc = CzytajWartosc(r, p);
                parametry.Add(p);
            }
            Dictionary<string, object> zmienne = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (Parametr p in parametry) zmienne[p.Nazwa] = p.Wartosc;
            Odpowiedz(0xFF, wyniki => sesja.WywolajProcedure(procedura, zmienne, wyniki), w =>
            {
                for (int i = 0; i < parametry.Count; i++)
                    if (parametry[i].Wyjscie) ZwrocWartosc(w, i, parametry[i], zmienne[parametry[i].Nazwa]);
                w.Write((byte)0x79);
                w.Write(0);
            });
        }

        /// <summary>
        /// Runs the work and sends its result sets and counts; a failure becomes an ERROR token, so
        /// the client raises SqlException. For an RPC, koniec adds the output values before DONEPROC.
        /// </summary>
        void Odpowiedz(byte tokenDone, Action<List<Wynik>> praca, Action<BinaryWriter> koniec)
        {
            List<Wynik> wyniki = new List<Wynik>();
            string blad = null;
            try { praca(wyniki); }
            catch (Exception e) { blad = e.Message; }
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            for (int i = 0; i < wyniki.Count; i++)
            {
                Wynik wynik = wyniki[i];
                if (wynik.Nazwy != null) ZbiorWynikow(w, wynik);
                bool wiecej = koniec != null || blad != null || i < wyniki.Count - 1;
                w.Write(Done(tokenDone, (ushort)(0x10 | (wiecej ? 0x01 : 0)), wynik.Nazwy != null ? wynik.Wiersze.Count : wynik.Zmienione));
            }
            // Every failure is reported as error 50000, severity 16, with the exception's message
            // as text, rather than the number and state SQL Server would give.
            if (blad != null) Blad(w, 50000, 16, blad);
            else koniec?.Invoke(w);
            if (koniec != null || blad != null || wyniki.Count == 0)
                w.Write(Done(koniec != null ? (byte)0xFE : (byte)0xFD, (ushort)(blad != null ? 0x02 : 0), 0));
            Wyslij(m.ToArray());
        }

        void ZbiorWynikow(BinaryWriter w, Wynik wynik)
        {
            char[] typy = new char[wynik.Nazwy.Length];
            w.Write((byte)0x81);
            w.Write((ushort)typy.Length);
            for (int k = 0; k < typy.Length; k++)
            {
                typy[k] = Rodzaj(wynik, k);
                w.Write(0);
                w.Write((ushort)0x0001);
                switch (typy[k])
                {
                    case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                    case 'l': w.Write(new byte[] { 0x26, 8 }); break;
                    case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                    case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                    case 'd': w.Write(new byte[] { 0x6F, 8 }); break;
                    // Any other column is sent as nvarchar(max) with the fixed Polish_CI_AS
                    // collation, whatever length, collation or non-Unicode type it was declared
                    // with.
                    default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Kolacja); break;
                }
                BVarchar(w, wynik.Nazwy[k]);
            }
            foreach (object[] wiersz in wynik.Wiersze)
            {
                w.Write((byte)0xD1);
                for (int k = 0; k < typy.Length; k++)
                    PiszWartosc(w, typy[k], wiersz[k], 0xFFFF, true);
            }
        }

        /// <summary>The TDS type of a result column, from its declared type, else from its values.</summary>
        static char Rodzaj(Wynik wynik, int k)
        {
            string typ = (wynik.Typy[k] ?? "").ToLowerInvariant();
            IEnumerable<object> wartosci = wynik.Wiersze.Select(w => w[k]).Where(v => v != null);
            if (typ == "bit") return 'b';
            if (typ.Contains("char") || typ.Contains("text") || typ == "blob") return 'n';
            // Every date or time column goes out as 8-byte DATETIMN, including date, time and
            // datetime2, which SQL Server sends in their own types.
            if (typ.Contains("date") || typ.Contains("time")) return 'd';
            // Decimal and numeric columns leave as FLTN, so the client reads double where SQL
            // Server would send a decimal type.
            if (typ.Contains("float") || typ.Contains("real") || typ.Contains("double") || typ.Contains("dec") || typ.Contains("num")) return 'f';
            if (typ == "bigint") return 'l';
            if (typ.Contains("int"))
                return wartosci.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue) ? 'i' : 'l';
            object pierwsza = wartosci.FirstOrDefault();
            return pierwsza is long ? 'l' : pierwsza is double ? 'f' : 'n';
        }

        /// <summary>A value in the given type: i/l INTN, b BITN, f FLTN, d DATETIMN, n/a NVARCHAR/VARCHAR.</summary>
        static void PiszWartosc(BinaryWriter w, char typ, object v, int maks, bool unicode)
        {
            if (typ == 'n' || typ == 'a')
            {
                byte[] b = v == null ? null : (unicode ? Encoding.Unicode : Ansi).GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                if (maks == 0xFFFF)
                {
                    w.Write(b == null ? ulong.MaxValue : (ulong)b.Length);
                    if (b == null) return;
                    if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                    w.Write(0);
                }
                else
                {
                    if (b != null && b.Length > maks) Array.Resize(ref b, maks);
                    w.Write(b == null ? (ushort)0xFFFF : (ushort)b.Length);
                    if (b != null) w.Write(b);
                }
                return;
            }
            if (v == null) { w.Write((byte)0); return; }
            switch (typ)
            {
                case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
                case 'l': w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
                case 'b': w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
                case 'f': w.Write((byte)8); w.Write(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture)); break;
                case 'd':
                    DateTime t = v as DateTime? ?? DateTime.Parse(Convert.ToString(v), System.Globalization.CultureInfo.InvariantCulture);
                    w.Write((byte)8);
                    w.Write((t.Date - new DateTime(1900, 1, 1)).Days);
                    w.Write((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
            }
        }

        static object CzytajWartosc(BinaryReader r, Parametr p)
        {
            switch (p.Typ)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:
                    p.Dlugosc = r.ReadByte();
                    int n = r.ReadByte();
                    if (n == 0) return null;
                    byte[] b = r.ReadBytes(n);
                    if (p.Typ == 0x68) return b[0] != 0;
                    if (p.Typ == 0x6D) return n == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                    if (p.Typ == 0x6F)
                        return n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                      : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                    return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                    p.Dlugosc = r.ReadUInt16();
                    p.Kolacja = r.ReadBytes(5);
                    Encoding kodowanie = p.Typ == 0xE7 || p.Typ == 0xEF ? Encoding.Unicode : Ansi;
                    if (p.Dlugosc != 0xFFFF)
                    {
                        int dl = r.ReadUInt16();
                        return dl == 0xFFFF ? null : kodowanie.GetString(r.ReadBytes(dl));
                    }
                    if (r.ReadUInt64() == ulong.MaxValue) return null;
                    MemoryStream m = new MemoryStream();
                    for (int porcja = r.ReadInt32(); porcja != 0; porcja = r.ReadInt32())
                        m.Write(r.ReadBytes(porcja));
                    return kodowanie.GetString(m.ToArray());
                default:
                    // Parameter types other than INTN, BITN, FLTN, DATETIMN and the four character
                    // types throw, where SQL Server accepts many more.
                    throw new NotSupportedException("Typ parametru 0x" + p.Typ.ToString("X2") + " nie jest obsługiwany.");
            }
        }

        /// <summary>RETURNVALUE for an output parameter, in the type the client declared.</summary>
        static void ZwrocWartosc(BinaryWriter w, int numer, Parametr p, object v)
        {
            w.Write((byte)0xAC);
            w.Write((ushort)numer);
            BVarchar(w, p.Nazwa);
            w.Write((byte)0x01);
            w.Write(0);
            w.Write((ushort)0x0001);
            w.Write(p.Typ);
            char typ;
            if (p.Kolacja != null)
            {
                w.Write((ushort)p.Dlugosc);
                w.Write(p.Kolacja);
                typ = p.Typ == 0xE7 || p.Typ == 0xEF ? 'n' : 'a';
            }
            else
            {
                w.Write((byte)p.Dlugosc);
                typ = p.Typ == 0x68 ? 'b' : p.Typ == 0x6D ? 'f' : p.Typ == 0x6F ? 'd' : 'x';
            }
            if (typ == 'x')
            {
                // INTN of the declared length.
                if (v == null) { w.Write((byte)0); return; }
                long liczba = Convert.ToInt64(v);
                w.Write((byte)p.Dlugosc);
                w.Write(BitConverter.GetBytes(liczba), 0, p.Dlugosc);
                return;
            }
            if (typ == 'f' && p.Dlugosc == 4 && v != null) { w.Write((byte)4); w.Write(Convert.ToSingle(v)); return; }
            PiszWartosc(w, typ, v, p.Dlugosc, typ == 'n');
        }
    }
}
