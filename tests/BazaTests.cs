using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExcelToSQLApplication.Controllers;
using ExcelToSQLApplication.Models;
using ExcelToSQLApplication.Views;
using Xunit;

namespace ExcelToSQLApplication.Tests
{
    public class BazaTests : IClassFixture<SerwerSql>
    {
        /// <summary>
        /// Logins and passwords are stored encrypted with the application's AES key. The lookups
        /// below rely on the same text always encrypting to the same ciphertext.
        /// </summary>
        private static string Szyfr(string tekst) => AES.EncryptString(LoginModel.keyAes, tekst);

        /// <summary>
        /// Single throws when no user, or more than one user, has that login, so a lost or
        /// duplicated row fails the test here.
        /// </summary>
        private static int IdUzytkownika(string login) => SQL.GetListOfUsers().Single(u => u.Login == Szyfr(login)).Id;

        [Fact]
        public void Tabela_ProLog_powstaje_i_przyjmuje_wiersz_z_NLog()
        {
            // The stand-in's CHECKSUM is its own, so the fingerprint never matches: -2 when the
            // table was just created, -1 when it was already there.
            Assert.Equal(-2, SQL.checkLogTable());
            Assert.Equal(-1, SQL.checkLogTable());

            // The asserted row ties the values passed to Variables (3, the text, 77) to the
            // message of the Info call on the logger named Both. The row is found again by that
            // text.
            Nlog.nlog.Variables(3, "wiersz testowy", 77);
            NLog.LogManager.GetLogger("Both").Info("szczegóły zdarzenia");

            DataTable log = SQL.GetDataTable("select KomunikatTyp, KomunikatSzczegoly, KomunikatNR, NazwaAplikacji from dbo.ProLog where KomunikatTresc = 'wiersz testowy'");
            Assert.Equal(1, log.Rows.Count);
            // 3 and 77 must come back as int and the application name as a string, since ItemArray
            // is compared element by element with exact types.
            Assert.Equal(new object[] { 3, "szczegóły zdarzenia", 77, "ExcelToSQLApplication" }, log.Rows[0].ItemArray);

            // The log target has the login and password in memory only, not in the .config file.
            string plikKonfiguracji = File.ReadAllText(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath);
            Assert.DoesNotContain(LoginModel.loginSQL, plikKonfiguracji);
            Assert.DoesNotContain(LoginModel.passwordSQL, plikKonfiguracji);
        }

        [Fact]
        public void Pierwsze_logowanie_tworzy_administratora_a_zle_haslo_jest_odrzucane()
        {
            // Emptying the user table makes this the first login, which is the case that creates
            // an administrator. It also keeps the test independent of users added by other tests
            // on the shared server.
            SQL.UpdateQuery("delete from AO.Uzytkownicy");
            using (LoginForm okno = new LoginForm())
            {
                okno.loginBox.Text = "admin";
                okno.hasloBox.Text = "tajne";
                // Klik calls the private handler directly by reflection, so the form is never
                // shown and DialogResult is read from its state afterwards.
                Okna.Klik(okno, "zalogujButton_Click");
                Assert.Equal(DialogResult.OK, okno.DialogResult);
                Assert.True(LoginForm.currentUser.isAdmin);
                Assert.Equal(IdUzytkownika("admin"), LoginForm.currentUser.Id);
            }
            using (LoginForm okno = new LoginForm())
            {
                okno.loginBox.Text = "admin";
                okno.hasloBox.Text = "złe";
                // Odpowiadaj answers the message box the failed login raises and collects its text
                // for the assert below.
                List<string> komunikaty = Okna.Odpowiadaj(() => Okna.Klik(okno, "zalogujButton_Click"));
                Assert.Equal(new List<string> { "Błędny login lub hasło." }, komunikaty);
                Assert.NotEqual(DialogResult.OK, okno.DialogResult);
            }
            // Only the administrator from the first window exists, so the rejected login added no
            // user.
            Assert.Single(SQL.GetListOfUsers());
        }

        [Fact]
        public void Uzytkownik_dodany_zmieniony_i_usuniety()
        {
            UserLoginModel nowy = new UserLoginModel { Login = Szyfr("jan"), Password = Szyfr("pierwsze") };
            Assert.False(SQL.CheckUserExist(nowy));
            SQL.AddUser(nowy);
            Assert.True(SQL.CheckUserExist(nowy));

            UserLoginModel zalogowany = SQL.CheckCredentials("jan", "pierwsze");
            Assert.Equal(IdUzytkownika("jan"), zalogowany.Id);
            Assert.False(zalogowany.isAdmin);

            // Login and Password are set already encrypted, as the model holds them, while
            // CheckCredentials below takes plain text.
            zalogowany.Login = Szyfr("janek");
            zalogowany.Password = Szyfr("drugie");
            SQL.UpdateUser(zalogowany);
            Assert.Equal(zalogowany.Id, SQL.CheckCredentials("janek", "drugie").Id);
            // A failed check gives a model with Id 0 rather than null, so the old credentials stop
            // working after the update.
            Assert.Equal(0, SQL.CheckCredentials("jan", "pierwsze").Id);

            SQL.DeleteUser(zalogowany);
            Assert.False(SQL.CheckUserExist(zalogowany));
        }

        [Fact]
        public void Szablony_przypisane_widoczne_dla_uzytkownika_i_usuniete()
        {
            SQL.UpdateQuery("insert into AO.PRP_Excel2SQL_Queries (Preg_Name, Preg_TextReg) values ('Faktury', 'insert into F values ({_QNazwa}, ''zażółć'')'), ('Magazyn', 'select 1')");
            int faktury = SQL.GetPatterns().Single(p => p.Szablon == "Faktury").ScheduleId;
            SQL.AddUser(new UserLoginModel { Login = Szyfr("ola"), Password = Szyfr("x") });
            SQL.InsertAdminToDb(Szyfr("szef"), Szyfr("x"));
            UserLoginModel ola = new UserLoginModel { Id = IdUzytkownika("ola") };
            List<UserScheduleModel> przydzial = new List<UserScheduleModel> { new UserScheduleModel { UserId = ola.Id, ScheduleId = faktury } };

            SQL.AddPatternsForUser(przydzial);
            Assert.Equal(new List<int> { faktury }, SQL.GetUserPatterns(ola));
            Assert.Equal(new List<string> { "Faktury" }, SQL.GetUserPatternsNames(ola.Id));
            Assert.Equal(new List<string> { "Faktury", "Magazyn" }, SQL.GetUserPatternsNames(IdUzytkownika("szef")));
            Assert.Equal("insert into F values ({_QNazwa}, 'zażółć')", SQL.GetScheduleText("Faktury"));

            SQL.DeletePatternsForUser(przydzial);
            Assert.Empty(SQL.GetUserPatterns(ola));
            Assert.Empty(SQL.GetUserPatternsNames(ola.Id));
        }

        [Fact]
        public void Import_arkusza_zapisuje_wiersze_w_tabeli()
        {
            SQL.UpdateQuery("create table Towary (Nazwa nvarchar(100), Ilosc float, Opis varchar(100))");
            using (frmExecuteQuery okno = Okna.OknoZArkuszem(Okna.Arkusz(new object[] { "O'Brien", 12.5, null }, new object[] { "Łódź", 3, "opis" })))
            {
                // Demo mode: without a licence templates can't be chosen, created or saved.
                Assert.False(okno.Controls["button2"].Enabled || okno.Controls["button1"].Enabled || okno.Controls["comboBox1"].Enabled);

                okno.queryTextBox.Text = "insert into Towary values ({_QNazwa}, {Ilosc}, {_QOpis})";
                // DialogResult.Yes answers the confirmation before the queries run, and the last
                // message box is the outcome report.
                List<string> komunikaty = Okna.Odpowiadaj(() => Okna.Klik(okno, "startQueryButton_Click"), DialogResult.Yes);
                Assert.Equal("Udało się pomyślnie wykonać zapytania SQL!", komunikaty.Last());
            }
            DataTable towary = SQL.GetDataTable("select Nazwa, Ilosc, Opis from Towary order by Ilosc");
            // Ordering by Ilosc puts Łódź (3) first. Its 3 comes back as 3.0 because the column
            // was created as float.
            Assert.Equal(new object[] { "Łódź", 3.0, "opis" }, towary.Rows[0].ItemArray);
            Assert.Equal(new object[] { "O'Brien", 12.5, System.DBNull.Value }, towary.Rows[1].ItemArray);

            // A header lower in the sheet: neither it nor the empty rows above it are imported.
            using (frmExecuteQuery okno = Okna.OknoZArkuszem(Okna.ArkuszPonizej(2, new object[] { "Kraków", 7, "niżej" })))
            {
                okno.queryTextBox.Text = "insert into Towary values ({_QNazwa}, {Ilosc}, {_QOpis})";
                List<string> komunikaty = Okna.Odpowiadaj(() => Okna.Klik(okno, "startQueryButton_Click"), DialogResult.Yes);
                Assert.Equal("Udało się pomyślnie wykonać zapytania SQL!", komunikaty.Last());
            }
            // Two rows come from the first sheet and one from the second, so the header and the
            // empty rows above it added nothing.
            Assert.Equal(3, SQL.GetDataTable("select Nazwa from Towary").Rows.Count);
            Assert.Equal(new object[] { "Kraków", 7.0, "niżej" }, SQL.GetDataTable("select Nazwa, Ilosc, Opis from Towary where Ilosc = 7").Rows[0].ItemArray);
        }

        [Fact]
        public void Bledy_serwera_docieraja_do_programu_jako_SqlException()
        {
            using (frmExecuteQuery okno = Okna.OknoZArkuszem(Okna.Arkusz(new object[] { "a", 1, "b" })))
            {
                okno.queryTextBox.Text = "insert into BrakTabeli values ({_QNazwa})";
                List<string> komunikaty = Okna.Odpowiadaj(() => Okna.Klik(okno, "startQueryButton_Click"), DialogResult.Yes);
                Assert.StartsWith("Wystąpił błąd podczas wykonywania zapytania SQL:", komunikaty.Last());
                Assert.Contains("BrakTabeli", komunikaty.Last());
            }

            string haslo = LoginModel.passwordSQL;
            // The wrong password reaches the server only through a fresh connection, hence the
            // refresh.
            LoginModel.passwordSQL = "złe";
            SQL.refreshSqlConnection();
            bool polaczono = true;
            List<string> bledy = Okna.Odpowiadaj(() => polaczono = SQL.IsServerConnected());
            // The real password is restored and refreshed before the asserts, so a failing assert
            // doesn't leave later tests with a connection that can't log in.
            LoginModel.passwordSQL = haslo;
            SQL.refreshSqlConnection();
            Assert.False(polaczono);
            // The server's login failure must reach the program as the text of exactly one message
            // box.
            Assert.Contains("Login failed for user 'tester'.", bledy.Single());
        }
    }
}
