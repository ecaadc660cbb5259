using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ExcelToSQLApplication.Controllers;
using ExcelToSQLApplication.Models;
using ExcelToSQLApplication.Views;
using Microsoft.Win32;

namespace ExcelToSQLApplication
{
    static class Program
    {
        public static RegistryKey rejestr = Registry.CurrentUser.CreateSubKey("ExcelToSQLApplication");
        public static Thread t;
        public static string user;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            LoginModel.licence = Convert.ToString(rejestr.GetValue("Licencja"));

            // Without settings, or when the server refuses them, the configuration window asks
            // for new ones until the connection works or the user cancels.
            while (true)
            {
                SQL.loadSQLConfigurationFromRejestr(rejestr);
                if (LoginModel.SQLserver != null)
                {
                    SQL.refreshSqlConnection();
                    if (SQL.IsServerConnected())
                        break;
                }
                using (frmKonfiguracja konfiguracja = new frmKonfiguracja())
                {
                    if (konfiguracja.ShowDialog() != DialogResult.OK)
                        return;
                }
            }
            SQL.tableLogConfiguration = SQL.calculateNlogTableResult(SQL.checkLogTable());

            using (LoginForm logowanie = new LoginForm())
            {
                if (logowanie.ShowDialog() != DialogResult.OK)
                    return;
            }
            Application.Run(new frmMenu());
        }

        /// <summary>
        /// Progress window for a long run, shown on its own thread t until the thread is aborted.
        /// </summary>
        public static void startForm(object text)
        {
            Form okno = new Form();
            try
            {
                okno.Text = "Excel2SQL";
                okno.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                okno.StartPosition = FormStartPosition.CenterScreen;
                okno.ClientSize = new Size(320, 60);
                okno.TopMost = true;
                okno.Controls.Add(new Label { Text = Convert.ToString(text), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                Application.Run(okno);
            }
            finally
            {
                // Under Mono an aborted thread leaves its window on screen unless it hides it itself.
                okno.Hide();
                Application.DoEvents();
            }
        }
    }
}
