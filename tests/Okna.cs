using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using ExcelToSQLApplication.Models;
using ExcelToSQLApplication.Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExcelToSQLApplication.Tests
{
    /// <summary>
    /// Under Mono, modal windows are forms in Application.OpenForms: a timer on the test's own
    /// thread answers them, so no test waits for a person.
    /// </summary>
    static class Okna
    {
        /// <summary>
        /// Runs akcja; a message box is answered with odpowiedz, a file dialog with plik.
        /// Returns the texts of the message boxes shown.
        /// </summary>
        public static List<string> Odpowiadaj(Action akcja, DialogResult odpowiedz = DialogResult.OK, string plik = null)
        {
            List<string> komunikaty = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form okno in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    FieldInfo tekst = okno.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    List<Control> kontrolki = okno.Controls.Cast<Control>().ToList();
                    if (tekst != null)
                    {
                        komunikaty.Add((string)tekst.GetValue(okno));
                        okno.DialogResult = odpowiedz;
                    }
                    else if (plik != null && kontrolki.Any(k => k.Text == "Open"))
                    {
                        kontrolki.OfType<ComboBox>().First(k => k.DropDownStyle != ComboBoxStyle.DropDownList).Text = plik;
                        kontrolki.OfType<Button>().First(k => k.Text == "Open").PerformClick();
                    }
                    else
                    {
                        okno.DialogResult = DialogResult.Cancel;
                    }
                }
            };
            timer.Start();
            try
            {
                akcja();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return komunikaty;
        }

        public static void Klik(Form okno, string metoda)
        {
            okno.GetType().GetMethod(metoda, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(okno, new object[] { null, EventArgs.Empty });
        }

        /// <summary>A sheet with the headers Nazwa, Ilosc, Opis and the given data rows.</summary>
        public static string Arkusz(params object[][] wiersze)
        {
            string plik = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (XLWorkbook skoroszyt = new XLWorkbook())
            {
                IXLWorksheet arkusz = skoroszyt.Worksheets.Add("Dane");
                arkusz.Cell(1, 1).Value = "Nazwa";
                arkusz.Cell(1, 2).Value = "Ilosc";
                arkusz.Cell(1, 3).Value = "Opis";
                for (int w = 0; w < wiersze.Length; w++)
                    for (int k = 0; k < wiersze[w].Length; k++)
                        if (wiersze[w][k] != null)
                            arkusz.Cell(w + 2, k + 1).Value = wiersze[w][k];
                skoroszyt.SaveAs(plik);
            }
            return plik;
        }

        /// <summary>The same sheet with empty rows above its header.</summary>
        public static string ArkuszPonizej(int puste, params object[][] wiersze)
        {
            string plik = Arkusz(wiersze);
            using (XLWorkbook skoroszyt = new XLWorkbook(plik))
            {
                skoroszyt.Worksheet(1).Row(1).InsertRowsAbove(puste);
                skoroszyt.Save();
            }
            return plik;
        }

        /// <summary>The query window of a signed-in user with the sheet loaded through its button.</summary>
        public static frmExecuteQuery OknoZArkuszem(string plik, bool admin = true)
        {
            if (LoginForm.currentUser == null)
                LoginForm.currentUser = new UserLoginModel { Id = 1, Login = "admin", isAdmin = admin };
            frmExecuteQuery okno = null;
            Odpowiadaj(() => okno = new frmExecuteQuery());
            okno.Show();
            Odpowiadaj(() => Klik(okno, "chooseExcelFileButton_Click"), plik: plik);
            return okno;
        }
    }
}
