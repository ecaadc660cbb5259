/*
 * Checks the query window's spreadsheet handling without a database. Okna.OknoZArkuszem opens
 * frmExecuteQuery on a sheet whose header row gives the columns Nazwa, Ilosc and Opis. The column
 * list, the column-to-letter map and the query text live in static members of frmExecuteQuery, so
 * each test sets Query itself before it builds, previews or checks. Placeholders in braces name
 * columns: a _Q prefix marks a column as text to be quoted, and a bare name is inserted as a
 * number. The AES helper is checked for round-trips and repeatable output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using ClosedXML.Excel;
using ExcelToSQLApplication.Controllers;
using ExcelToSQLApplication.Models;
using ExcelToSQLApplication.Views;
using Xunit;

namespace ExcelToSQLApplication.Tests
{
    public class ZapytanieTests
    {
        [Fact]
        public void Wczytanie_arkusza_podaje_naglowki_do_listy_kolumn()
        {
            using (frmExecuteQuery okno = Okna.OknoZArkuszem(Okna.Arkusz(new object[] { "a", 1, "b" })))
            {
                // Header names come in sheet order, and map gives each one's column letter, here
                // column B for Ilosc.
                Assert.Equal(new List<string> { "Nazwa", "Ilosc", "Opis" }, frmExecuteQuery.listaNazwKolumn);
                Assert.Equal("B", frmExecuteQuery.map["Ilosc"]);
                Assert.Equal(3, ((ListBox)okno.Controls["columnsList"]).Items.Count);

                // A sheet that fails to load leaves no headers of the previous one behind.
                string pusty = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
                // A workbook holding only an empty worksheet, saved to a temporary file, serves as
                // the sheet that fails to load.
                using (XLWorkbook skoroszyt = new XLWorkbook())
                {
                    skoroszyt.Worksheets.Add("Pusty");
                    skoroszyt.SaveAs(pusty);
                }
                Assert.Equal(new List<string> { "Wczytanie arkusza nie powiodło się." }, Okna.Odpowiadaj(() => Okna.Klik(okno, "chooseExcelFileButton_Click"), plik: pusty));
                Assert.Empty(((ListBox)okno.Controls["columnsList"]).Items);
                // With the list cleared, the window also counts as having no Excel file loaded, so
                // execution is refused.
                Assert.Equal(new List<string> { "Nie wczytano żadnego pliku Excel" }, Okna.Odpowiadaj(() => frmExecuteQuery.checkExecutingConditions()));
            }
        }

        [Fact]
        public void Podglad_pokazuje_zapytanie_pierwszego_wiersza()
        {
            using (Okna.OknoZArkuszem(Okna.Arkusz(new object[] { "O'Brien", 12.5, null }, new object[] { "x", 2, "y" })))
            {
                // {_QNazwa} and {_QOpis} are quoted as text and {Ilosc} is inserted as a number;
                // the first row's third cell is null.
                frmExecuteQuery.Query = "insert into T values ({_QNazwa}, {Ilosc}, {_QOpis})";
                CultureInfo kultura = CultureInfo.CurrentCulture;
                // Under pl-PL the decimal separator is a comma, so expecting 12.5 shows that
                // numbers are written independently of the current culture; the finally block
                // restores the culture for other tests.
                CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
                try
                {
                    using (frmCheckQuery podglad = new frmCheckQuery())
                    {
                        // The apostrophe in O'Brien is doubled so the SQL literal stays closed,
                        // and the empty cell becomes the unquoted keyword null.
                        Assert.Equal("insert into T values ('O''Brien', 12.5, null)", podglad.podgladBox.Text);
                    }
                }
                finally
                {
                    CultureInfo.CurrentCulture = kultura;
                }
            }
            // The header need not be in row 1: the preview shows the row under it.
            using (Okna.OknoZArkuszem(Okna.ArkuszPonizej(2, new object[] { "niżej", 1, "x" })))
            {
                frmExecuteQuery.Query = "select {_QNazwa}, {Ilosc}";
                using (frmCheckQuery podglad = new frmCheckQuery())
                {
                    // Polish letters in text cells pass through unchanged inside the quotes.
                    Assert.Equal("select 'niżej', 1", podglad.podgladBox.Text);
                }
            }
        }

        [Fact]
        public void Tekst_kolumny_liczbowej_przerywa_budowanie_zapytania()
        {
            using (Okna.OknoZArkuszem(Okna.Arkusz(new object[] { "a", 1, "b" })))
            {
                frmExecuteQuery.Query = "select {Opis}";
                // Unquoted {Opis} is read as a number, so the text "b" makes PrzygotujZapytanie
                // throw FormatException instead of returning a query.
                Assert.Throws<System.FormatException>(() => frmExecuteQuery.PrzygotujZapytanie(2));
            }
        }

        [Fact]
        public void Kolumna_spoza_arkusza_blokuje_wykonanie()
        {
            using (Okna.OknoZArkuszem(Okna.Arkusz(new object[] { "a", 1, "b" })))
            {
                frmExecuteQuery.Query = "insert into T values ({_QNazwa}, {Brak}, {_QInna})";
                // Starts as true so that the assertion below proves the check really returned
                // false.
                bool wynik = true;
                List<string> komunikaty = Okna.Odpowiadaj(() => wynik = frmExecuteQuery.checkExecutingConditions());
                Assert.False(wynik);
                // The message lists the placeholders that match no sheet column, separated by
                // commas; for _QInna the name without the prefix, Inna, is not a column either.
                Assert.Contains("{Brak}, _QInna", komunikaty[0]);

                frmExecuteQuery.Query = "insert into T values ({_QNazwa}, {Ilosc})";
                // Once every placeholder names a sheet column, with or without _Q, the check
                // passes.
                Assert.True(frmExecuteQuery.checkExecutingConditions());
            }
        }

        [Fact]
        public void Przyciski_oznaczaja_kolumne_jako_tekst_i_liczbe()
        {
            using (frmExecuteQuery okno = Okna.OknoZArkuszem(Okna.Arkusz(new object[] { "a", 1, "b" })))
            {
                ((ListBox)okno.Controls["columnsList"]).SelectedItem = "Nazwa";
                okno.queryTextBox.Text = "select {Nazwa}";
                // The text button rewrites the selected column's placeholder into its _Q form, and
                // the number button rewrites it back.
                Okna.Klik(okno, "textQbtn_Click");
                Assert.Equal("select {_QNazwa}", okno.queryTextBox.Text);
                Okna.Klik(okno, "liczbaQbtn_Click");
                Assert.Equal("select {Nazwa}", okno.queryTextBox.Text);

                okno.queryTextBox.Text = "select {Ilosc}";
                // With Nazwa selected but absent from the query, the text button only reports that
                // the column is missing.
                List<string> komunikaty = Okna.Odpowiadaj(() => Okna.Klik(okno, "textQbtn_Click"));
                Assert.Equal(new List<string> { "Nie ma takiej kolumny w query" }, komunikaty);
            }
        }

        [Fact]
        public void AES_odszyfrowuje_i_zawsze_szyfruje_tak_samo()
        {
            // The same text encrypted twice with the same key must give the same ciphertext, so
            // the output carries no per-call randomness, and decryption must restore the Polish
            // letters.
            string szyfr = AES.EncryptString(LoginModel.keyAes, "Zażółć");
            Assert.Equal(szyfr, AES.EncryptString(LoginModel.keyAes, "Zażółć"));
            Assert.NotEqual("Zażółć", szyfr);
            Assert.Equal("Zażółć", AES.DecryptString(LoginModel.keyAes, szyfr));
            // A different key must change the ciphertext for the same text.
            Assert.NotEqual(szyfr, AES.EncryptString("inny klucz", "Zażółć"));
        }
    }
}
