namespace ExcelToSQLApplication.Models
{
    /// <summary>
    /// Connection settings read from the registry, the AES key that protects them and the
    /// licence read at start.
    /// </summary>
    public static class LoginModel
    {
        public static string SQLserver;
        public static string SQLdatabase;
        public static string loginSQL;
        public static string passwordSQL;
        public static string keyAes = "ExcelToSQLApplication#AO-Klucz01";
        public static string licence;
    }
}
