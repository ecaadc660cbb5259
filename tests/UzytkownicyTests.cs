/*
 * Runs the user-management window against the SerwerSql database, which xUnit shares across all
 * tests of this class. Each test uses its own logins (ewa, adam, piotr) to keep its users apart.
 * The tests drive the forms through their click handlers via Okna.Klik and read results back with
 * SQL.CheckCredentials, which gives an Id of 0 for a login and password that no longer match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ExcelToSQLApplication.Controllers;
using ExcelToSQLApplication.Models;
using ExcelToSQLApplication.Views;
using Xunit;

namespace ExcelToSQLApplication.Tests
{
    public class UzytkownicyTests : IClassFixture<SerwerSql>
    {
        /// <summary>
        /// Adds the user through the add button and then selects it in the list, so that later
        /// button clicks act with that user selected.
        /// </summary>
        private static frmUzytkownicy OknoZUzytkownikiem(string login, string haslo)
        {
            frmUzytkownicy okno = new frmUzytkownicy();
            okno.loginBox.Text = login;
            okno.hasloBox.Text = haslo;
            Okna.Klik(okno, "dodajButton_Click");
            okno.uzytkownicyList.SelectedItem = login;
            return okno;
        }

        [Fact]
        public void Dodanie_uzytkownika_a_zajety_login_odrzucony()
        {
            using (frmUzytkownicy okno = OknoZUzytkownikiem("ewa", "haslo"))
            {
                Assert.NotEqual(0, SQL.CheckCredentials("ewa", "haslo").Id);
                // Adding the same login a second time must show exactly one message and leave a
                // single ewa entry in the list.
                List<string> komunikaty = Okna.Odpowiadaj(() => Okna.Klik(okno, "dodajButton_Click"));
                Assert.Equal(new List<string> { "Użytkownik o takim loginie już istnieje." }, komunikaty);
                Assert.Single(okno.uzytkownicyList.Items.Cast<string>(), l => l == "ewa");
            }
        }

        [Fact]
        public void Zmiana_i_usuniecie_uzytkownika()
        {
            using (frmUzytkownicy okno = OknoZUzytkownikiem("adam", "stare"))
            {
                okno.loginBox.Text = "adam2";
                // An empty password field on change keeps the old password: the renamed login
                // still accepts "stare" below, and the old login no longer matches.
                okno.hasloBox.Text = "";
                Okna.Klik(okno, "zmienButton_Click");
                Assert.NotEqual(0, SQL.CheckCredentials("adam2", "stare").Id);
                Assert.Equal(0, SQL.CheckCredentials("adam", "stare").Id);

                okno.uzytkownicyList.SelectedItem = "adam2";
                // Answers Yes to the delete confirmation; afterwards the login is gone from both
                // the list and the database.
                Okna.Odpowiadaj(() => Okna.Klik(okno, "usunButton_Click"), DialogResult.Yes);
                Assert.DoesNotContain("adam2", okno.uzytkownicyList.Items.Cast<string>());
                Assert.Equal(0, SQL.CheckCredentials("adam2", "stare").Id);
            }
        }

        [Fact]
        public void Przydzielony_szablon_jedynym_w_oknie_zapytan_uzytkownika()
        {
            // Both templates are inserted straight into the table, so only the window's checkboxes
            // decide which one piotr gets.
            SQL.UpdateQuery("insert into AO.PRP_Excel2SQL_Queries (Preg_Name, Preg_TextReg) values ('Wlasny', 'select 1'), ('Cudzy', 'select 2')");
            using (frmUzytkownicy okno = OknoZUzytkownikiem("piotr", "p"))
            {
                okno.szablonyList.SetItemChecked(okno.szablonyList.Items.IndexOf("Wlasny"), true);
                // Saving the checked list assigns Wlasny to the selected user, piotr.
                Okna.Klik(okno, "zapiszSzablonyButton_Click");

                using (LoginForm logowanie = new LoginForm())
                {
                    logowanie.loginBox.Text = "piotr";
                    logowanie.hasloBox.Text = "p";
                    // Logging in sets the static LoginForm.currentUser, which stays set after the
                    // form is disposed and is used by the checks below.
                    Okna.Klik(logowanie, "zalogujButton_Click");
                }
                Assert.False(LoginForm.currentUser.isAdmin);
                // The last query and its template name are put in the registry before the query
                // window opens, which the assertions below show it loads.
                Program.rejestr.SetValue("Last_Query", "select 3");
                Program.rejestr.SetValue("Last_QueryName", "Wlasny");
                using (frmExecuteQuery zapytania = new frmExecuteQuery())
                {
                    ComboBox szablony = (ComboBox)zapytania.Controls["comboBox1"];
                    // Only the assigned template is offered; Cudzy exists in the table but is not
                    // in the list.
                    Assert.Equal(new[] { "Wlasny" }, szablony.Items.Cast<string>());
                    // The query as it was at the last run comes back, over the saved template.
                    Assert.Equal("Wlasny", szablony.Text);
                    Assert.Equal("select 3", zapytania.queryTextBox.Text);

                    // With no template to save to, a yes keeps the window and the edits.
                    szablony.SelectedIndex = -1;
                    zapytania.queryTextBox.Text = "select 4";
                    zapytania.Show();
                    List<string> komunikaty = Okna.Odpowiadaj(() => zapytania.Close(), DialogResult.Yes);
                    Assert.Equal("Nie wybrano istniejącego szablonu, zapytanie nie zostało zapisane.", komunikaty.Last());
                    Assert.True(zapytania.Visible);
                    Assert.Equal("select 4", zapytania.queryTextBox.Text);
                }

                // Unchecking and saving again removes the assignment, which leaves piotr with no
                // template names.
                okno.szablonyList.SetItemChecked(okno.szablonyList.Items.IndexOf("Wlasny"), false);
                Okna.Klik(okno, "zapiszSzablonyButton_Click");
                Assert.Empty(SQL.GetUserPatternsNames(LoginForm.currentUser.Id));
            }
        }
    }
}
