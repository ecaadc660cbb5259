using System;
using System.Data.SqlClient;
using ExcelToSQLApplication.Models;

namespace ExcelToSQLApplication.Controllers
{
    /// <summary>
    /// The licence belongs to a firm: it is the firm's database name encrypted with the program's
    /// AES key. Without it the program runs in demo mode.
    /// </summary>
    static class IN_Demo
    {
        public static bool CheckFirma(string licence)
        {
            if (string.IsNullOrEmpty(licence))
                return false;
            string firma = SQL.GetStringValue(new SqlCommand("SELECT DB_NAME()"));
            return firma != "" && licence == AES.EncryptString(LoginModel.keyAes, firma);
        }

        /// <summary>Counts the import starts in the registry value "Uruchomienia".</summary>
        public static void CountStart()
        {
            int starts = Convert.ToInt32(Program.rejestr.GetValue("Uruchomienia", 0));
            Program.rejestr.SetValue("Uruchomienia", starts + 1);
        }
    }
}
