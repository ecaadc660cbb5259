/*
 * Runs the application's database calls through one shared static SqlConnection.
 * refreshSqlConnection rebuilds that connection from the LoginModel settings, which
 * loadSQLConfigurationFromRejestr reads from a registry key and decrypts. Most methods open the
 * connection if it is closed, run a text query or a stored procedure in the AO schema, and map the
 * result into strings, numbers, a DataTable, or UserLoginModel and UserScheduleModel lists.
 * checkLogTable creates the ProLog table and its insert procedure if they are absent and checks
 * the table's columns against a fixed checksum; calculateNlogTableResult turns that code into a
 * yes or no answer with log output. Most methods catch their exceptions, log them through NLog
 * loggers and Nlog.nlog.Variables, and return a default value, so the return value alone does not
 * tell a failure from an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Win32;
using NLog;
using System.Configuration;
using System.Windows.Forms;
using ExcelToSQLApplication.Models;

namespace ExcelToSQLApplication.Controllers
{
    /// <summary>
    /// Because the class is static, every caller shares the same connection object and the cached
    /// username, hostname and spid fields; a method that opens the connection leaves it open for
    /// the next one, and only AddUser closes it.
    /// </summary>
    static class SQL
    {
        /// <summary>
        /// Starts with no connection string, so refreshSqlConnection has to run before the first
        /// Open; until then Open throws because no server is set.
        /// </summary>
        public static SqlConnection SqlConnection = new SqlConnection();
        public static string connectionString = null;
        /// <summary>
        /// username, hostname and spid cache the last value read by SQL_username, SQL_hostname and
        /// SQL_SPID; they stay null or 0 until the first successful read and keep the old value
        /// after a failed one.
        /// </summary>
        public static string username = null;
        public static string hostname = null;
        public static int spid = 0;
        private static object dataReader = null;
        /// <summary>
        /// Written only by IsServerConnected: true after the connection was found open or opened,
        /// false after a SqlException on Open.
        /// </summary>
        internal static bool isGoodConfigure = false;
        public static bool tableLogConfiguration = false;

        /// <summary>
        /// Builds a SQL Server login connection string from the four LoginModel fields, swaps it in
        /// as the shared connection, and hands it to the NLog database targets; any exception on
        /// the way is written to the file logger and shown in a message box instead of being
        /// thrown.
        /// </summary>
        public static void refreshSqlConnection()
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

                builder.DataSource = LoginModel.SQLserver;
                builder.InitialCatalog = LoginModel.SQLdatabase;
                builder.UserID = LoginModel.loginSQL;
                builder.Password = LoginModel.passwordSQL;
                // With this false, the server certificate is validated whenever the connection is
                // encrypted.
                builder.TrustServerCertificate = false;
                // A one-second timeout makes a wrong server name or an unreachable host fail
                // quickly in Open, for example in IsServerConnected, instead of after the default
                // fifteen seconds.
                builder.ConnectTimeout = 1;
                // Building a new connection replaces the shared static one. The old one is closed
                // first, so it goes back to the pool, and every method below works on whatever
                // instance is current.
                SqlConnection.Close();
                SqlConnection = new SqlConnection(builder.ConnectionString);
                // Copied before the two Remove calls below, which change only the builder, so this
                // string still carries the user ID and password.
                string connectionStringNLog = SqlConnection.ConnectionString;

                // Writes the server and database into the NLog entry of the application's .config
                // file; the login and password are left out, so they are never on disk in plain
                // text. The entry named "NLog" must already exist, or the indexer returns null and
                // the catch below runs.
                builder.Remove("User ID");
                builder.Remove("Password");
                Configuration Cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                ConnectionStringsSection csSection = (ConnectionStringsSection)Cfg.GetSection("connectionStrings");
                csSection.ConnectionStrings["NLog"].ConnectionString = builder.ConnectionString;
                // Save writes the modified section to the executable's .config file;
                // RefreshSection makes later ConfigurationManager reads see the new value instead
                // of the cached one.
                Cfg.Save();
                ConfigurationManager.RefreshSection("connectionStrings");
                // The database log target is given the whole string, credentials included, in
                // memory only.
                foreach (NLog.Targets.DatabaseTarget target in LogManager.Configuration.AllTargets.OfType<NLog.Targets.DatabaseTarget>())
                    target.ConnectionString = connectionStringNLog;
        
            }catch(Exception e)
            {
                Nlog.nlog.Variables(2, "BŁĄD - wyjątek podczas tworzenia connectionStringa" + e.ToString(), -1);
                NLog.LogManager.GetLogger("File").Info("Tworzenie ConnectionStringa" + e.ToString());
                MessageBox.Show("Błąd połączenia do bazy" + e);
            }

        }
        /// <summary>
        /// Runs the given text as a command with no parameters and discards the affected-row count;
        /// the connection stays open afterwards, and an error is only logged, so the caller gets no
        /// return value or exception either way.
        /// </summary>
        public static void UpdateQuery(string query)
        {
            try
            {
                // Only a Closed state triggers Open; a connection in any other state that is not
                // usable makes ExecuteNonQuery throw, and the catch logs it.
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand commandSQL = new SqlCommand(query, SqlConnection);
                commandSQL.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error("Bląd podczas wykonania polecenia SQL " + query + " : " + e.Message + ".");

            }
        }
        /// <summary>
        /// Attaches the caller's command to the shared connection and returns the first column of
        /// the first row cast to string. With no row, ExecuteScalar gives null and null is
        /// returned; a NULL value (DBNull) or a non-string value fails the cast and comes back as
        /// "" after logging.
        /// </summary>
        public static string GetStringValue(SqlCommand commandSQL)
        {
            string result = string.Empty;
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                {
                    SqlConnection.Open();
                }

                // If the state is neither Closed nor Open at this point, the command is skipped
                // and the empty result is returned without logging.
                if (SqlConnection.State == ConnectionState.Open)
                {
                    commandSQL.Connection = SqlConnection;

                    result = (string)commandSQL.ExecuteScalar();

                }

            }
            catch (Exception error)
            {
                    LogManager.GetLogger("File").Error("pobranie string " + error + " Pytanie:" + commandSQL.CommandText);
                    LogManager.GetCurrentClassLogger().Error("Bląd podczas wykonania polecenia SQL " + commandSQL.CommandText + " : " + error.Message + ".");

                return "";
            }
            
            return result;
        }
        /// <summary>
        /// Same flow as GetStringValue, but Convert.ToInt32 converts the scalar: a bigint 42 gives
        /// 42, the text "7" gives 7 and no row (null) gives 0, while DBNull, non-numeric text or a
        /// value beyond the int range throws and is returned as 0.
        /// </summary>
        public static int GetIntValue(SqlCommand commandSQL)
        {
            int result = 0;
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                {
                    SqlConnection.Open();
                }

                if (SqlConnection.State == ConnectionState.Open)
                {
                    commandSQL.Connection = SqlConnection;

                    result = Convert.ToInt32(commandSQL.ExecuteScalar());
                }
            }
            catch (Exception error)
            {
                LogManager.GetLogger("File").Error("pobranie int" + error + " Pytanie:" + commandSQL.CommandText);
                return 0;
            }
            return result;
        }
        /// <summary>
        /// Returns a code that calculateNlogTableResult reads: 1 when ProLog already exists with
        /// the expected column checksum, 2 when it was just created and then matches, -1 when an
        /// existing table differs, -2 when a new one differs, and 0 when the connection is not
        /// open, the table is still missing after creation, or anything throws.
        /// </summary>
        public static int checkLogTable ()
        {
            try
            {
                Int64 crc = 0;
                if (SqlConnection.State == ConnectionState.Closed)
                {
                    SqlConnection.Open();
                }


                if (SqlConnection.State == ConnectionState.Open)
                {
                    // The fingerprint is the sum of CHECKSUM over each column's name, type id and
                    // length in syscolumns; each checksum becomes a float before summing so the
                    // total cannot overflow int. SUM over no rows gives NULL, which is how a
                    // missing table is detected.
                    SqlCommand commandSQL = new SqlCommand("select SUM(CONVERT(float,CHECKSUM(name,xusertype,length))) from syscolumns where id=object_ID('ProLog')");
                    commandSQL.Connection = SqlConnection;
                    object returnedValue = commandSQL.ExecuteScalar();
                    // ExecuteScalar yields DBNull here, not null, because an aggregate without
                    // GROUP BY always returns exactly one row.
                    if (returnedValue.Equals(DBNull.Value))
                    {
                        Console.WriteLine("Nie było tabeli ProLog w bazie danych... Dodaje...");
                        // Creates the table in dbo and, in the same batch, grants select on it to
                        // two database principals; if the grant fails, ExecuteNonQuery throws and
                        // the method returns 0, even when CREATE TABLE has already run.
                        SqlCommand dodaj = new SqlCommand("CREATE TABLE [dbo].[ProLog](    [ID] [int] IDENTITY(1,1) NOT NULL,    [Data] [datetime] NULL   ,    [NazwaAplikacji] [varchar](40) NULL,    [SPID] [int] NULL,    [KomunikatTyp] [int] NULL,  [KomunikatTresc] [varchar](512) NULL,    [KomunikatSzczegoly] [varchar](512) NULL,    [KomunikatNR] [int] NULL,    [Wersja] [varchar](10) NULL) GRANT select ON dbo.ProLog to CDN, CDNRaport");
                        dodaj.Connection = SqlConnection;
                        dodaj.ExecuteNonQuery();
                        Console.WriteLine("Dodaje proc...");
                        // Creates or replaces the LTN procedure, which inserts one ProLog row from
                        // its eight parameters; ID is not passed and comes from the identity
                        // column.
                        SqlCommand proc = new SqlCommand("CREATE or ALTER PROCEDURE [dbo].[LTN]( @date datetime, @name VARCHAR(40), @spid int, @kom int, @tresc varchar(512), @szcz varchar(512), @nr int, @ver varchar(10))AS INSERT INTO [dbo].[ProLog](Data, NazwaAplikacji, SPID, KomunikatTyp, KomunikatTresc, KomunikatSzczegoly, KomunikatNR, Wersja) Values (@date,  @name, @spid, @kom, @tresc, @szcz, @nr, @ver)");
                        proc.Connection = SqlConnection;
                        proc.ExecuteNonQuery();

                        // Reads the fingerprint again so the new table goes through the same check
                        // as an existing one.
                        SqlCommand commandSQL2 = new SqlCommand("select SUM(CONVERT(float,CHECKSUM(name,xusertype,length))) from syscolumns where id=object_ID('ProLog')");
                        commandSQL2.Connection = SqlConnection;
                        object returnedValue2 = commandSQL2.ExecuteScalar();
                        if (returnedValue2.Equals(DBNull.Value)) {
                            return 0;
                        }
                        else
                        {
                            crc = Convert.ToInt64(returnedValue2);

                            // Both branches compare against the same constant, so any change to
                            // the CREATE TABLE column list has to be matched by a new value in
                            // both places.
                            if (crc == 1987799271)
                            {
                                return 2;

                            }
                            else
                            {
                                return -2;
                            }
                        }

                    }
                    else
                    {
                        crc = Convert.ToInt64(returnedValue);

                        if (crc == 1987799271)
                        {
                            return 1;
                        }
                        else
                        {
                            Console.WriteLine("Jest już tabela w bazie, ale o złej strukturze, program nie może działać!");
                            return -1;
                        }
                    }

                }
                else
                {
                    // Reached only when Open returned without leaving the connection in the Open
                    // state.
                    return 0;
                }
            }
            catch (Exception error)
            {
                return 0;
            }
        }
        /// <summary>
        /// Returns a DataTable filled from the query text. The connection is opened first, so Fill
        /// leaves it open rather than closing it afterwards. On error the query and message are
        /// logged and the table is still returned, empty or partly filled, never null.
        /// </summary>
        public static DataTable GetDataTable(string query) {

            DataTable dataTable = new DataTable();
            try 
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand commandSQL = new SqlCommand(query, SqlConnection);
                SqlDataAdapter dataAdapter = new SqlDataAdapter(commandSQL);
                dataAdapter.Fill(dataTable);

            }
            catch (Exception error)
            {
                LogManager.GetCurrentClassLogger().Error("Błąd generowania tablicy: zapytanie " + query + " , szczegóły błędu: " + error.Message);
                LogManager.GetLogger("File").Error("Błąd generowania tablicy:" + error + " Zapytanie:" + query);
            }


            return dataTable;
         }
            
        /// <summary>
        /// Returns " Username: " plus the database user name when a row is read and caches the bare
        /// name in username; an empty result returns the cached value without a prefix (null before
        /// any success), and an error returns "".
        /// </summary>
        public static string SQL_username()
        {
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand commandSQL = new SqlCommand("Select USER_NAME()", SqlConnection);

                using (SqlDataReader dataReader = commandSQL.ExecuteReader())
                {
                    if (dataReader.Read())
                    {

                        username = (string)dataReader[0];
                       return " Username: " + username;

                    }
                }
                // Reached only when the reader has no row; returns the earlier cached value
                // unchanged.
                return username;
            }
            catch (Exception e)
            {
                Nlog.nlog.Variables(2, "BŁĄD - Podczas pobierania USER_NAME()", 1001);
                NLog.LogManager.GetLogger("File").Info("Konfiguracja");

                return "";
            }
        }
        /// <summary>
        /// Works like SQL_username, but reads HOST_NAME(), the workstation name the client reports
        /// for the connection rather than the server's name, and appends a trailing comma to the
        /// prefixed text.
        /// </summary>
        public static string SQL_hostname()
        {
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand commandSQL = new SqlCommand("Select HOST_NAME()", SqlConnection);

                using (SqlDataReader dataReader = commandSQL.ExecuteReader())
                {
                    if (dataReader.Read())
                    {

                        hostname = (string)dataReader[0];
                       return " Hostname: " + hostname + ",";

                    }
                }
                return hostname;
            }
            catch (Exception e)
            {
                Nlog.nlog.Variables(2, "BŁĄD - Podczas pobierania HOST_NAME()", 1002);
                NLog.LogManager.GetLogger("File").Info("Konfiguracja");

                return "";
            }
        }
        public static int SQL_SPID()
        {
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand commandSQL = new SqlCommand("SELECT @@SPID", SqlConnection);

                using (SqlDataReader dataReader = commandSQL.ExecuteReader())
                {
                    if (dataReader.Read())
                    {

                        spid = Convert.ToInt32(dataReader[0]);
                        return spid;
                    }
                }
                return spid;
            }
            catch (Exception e)
            {
                Nlog.nlog.Variables(2, "BŁĄD - Podczas pobierania SPID", 1003);
                NLog.LogManager.GetLogger("File").Info("Konfiguracja");

                return 0;
            }
        }
        /// <summary>
        /// Reports whether the shared connection is usable and records the answer in
        /// isGoodConfigure. Only SqlException is caught; any other exception from Open reaches the
        /// caller with isGoodConfigure left as it was.
        /// </summary>
        public static bool IsServerConnected()
        {
            // An already open connection counts as connected without a round trip to the server.
            if (SqlConnection.State == ConnectionState.Open)
            { isGoodConfigure = true; return true; }

            else
            {
                try
                {
                    SqlConnection.Open();
                    isGoodConfigure = true;
                    return true;
                }
                catch (SqlException e)
                {
                    isGoodConfigure = false;
                    // Shows the message box itself, so a caller only has to act on the false
                    // result.
                    MessageBox.Show("Błąd połączenia do bazy: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                
            }
        
        }

        public static int JOB()
        {
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                {
                    SqlConnection.Open();
                }


                if (SqlConnection.State == ConnectionState.Open)
                {
                    SqlCommand commandSQL1 = new SqlCommand("SELECT job_id FROM msdb.dbo.sysjobs WHERE (name = N'TESTSQL')");
                    commandSQL1.Connection = SqlConnection;
                    object returnedValue = commandSQL1.ExecuteScalar();
                    if (returnedValue == null)
                    {
                        return 0;
                   }

                }
                    return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Fills LoginModel from four values of the given key; the login and password are stored
        /// encrypted and decrypted with LoginModel.keyAes.
        /// </summary>
        public static void loadSQLConfigurationFromRejestr(RegistryKey rejestr)
        {
            try
            {
                // A missing value makes GetValue return null and ToString throw; the catch then
                // returns quietly, so fields assigned before that point keep their new values and
                // the rest keep their old ones.
                LoginModel.SQLdatabase = rejestr.GetValue("SQLdatabase").ToString();
                LoginModel.SQLserver = rejestr.GetValue("SQLserver").ToString();
                string sqlLogin = AES.DecryptString(LoginModel.keyAes, rejestr.GetValue("LoginSQL").ToString());
                string sqlPassword = AES.DecryptString(LoginModel.keyAes, rejestr.GetValue("PasswordSQL").ToString());
                // Login and password are assigned together only after both have decrypted, so a
                // failed decryption changes neither.
                LoginModel.loginSQL = sqlLogin;
                LoginModel.passwordSQL = sqlPassword;
            }
            catch (Exception e)
            {
                return;
            }
        }
        /// <summary>
        /// Maps checkLogTable codes to a go or no-go answer: any negative code (-1 or -2) logs and
        /// shows a message box, then returns false; 0 logs and returns false without a box; 1 and 2
        /// log and return true. Any other positive value, such as 3, falls through to false with
        /// nothing logged.
        /// </summary>
        public static bool calculateNlogTableResult(int checkLogTableResult)
        {

            if (checkLogTableResult < 0)
            {
                Console.WriteLine("Istnieje już tabela logów ProLog, ale o błędnej konfiguracji");
                Nlog.nlog.Variables(2, "Istnieje już tabela logów ProLog, ale o błędnej konfiguracji", checkLogTableResult);
                NLog.LogManager.GetLogger("File").Info("Sprawdzanie tabeli logów ProLog");
                MessageBox.Show("Tabela prolog jest nieaktualnej wersji skasuj ją albo dostosuj jej strukturę ręcznie ", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else if (checkLogTableResult == 0)
            {
                Console.WriteLine("Wyjątek lub błąd przy dodawaniu tabeli ProLog do bazy");
                Nlog.nlog.Variables(2, "Wyjątek przy sprawdzaniu lub dodawaniu tabeli ProLog", checkLogTableResult);
                NLog.LogManager.GetLogger("File").Info("Sprawdzanie tabeli logów ProLog");
                return false;
            }
            else if (checkLogTableResult == 1)
            {
                Console.WriteLine("Jest już tabela ProLog o poprawnej strukturze. Program może działać poprawnie");
                Nlog.nlog.Variables(2, "Jest już tabela ProLog o poprawnej strukturze. Program może działać poprawnie", checkLogTableResult);
                NLog.LogManager.GetLogger("Both").Info("Sprawdzanie istnienia tabeli logów ProLog");
                return true;

            }
            else if (checkLogTableResult == 2)
            {
                Console.WriteLine("Udało się poprawnie dodać tabele ProLog");
                Nlog.nlog.Variables(2, "Udało się poprawnie dodać tabele ProLog", checkLogTableResult);
                NLog.LogManager.GetLogger("Both").Info("Dodawanie tabeli logów ProLog");
                return true;
 
            }
            return false;

        }

        /// <summary>
        /// Unlike the other user methods, it rebuilds the connection from LoginModel first and
        /// closes it in finally, so the shared connection is closed after it returns and the next
        /// method reopens it.
        /// </summary>
        public static void AddUser(UserLoginModel user)
        {
            try
            {
                SQL.refreshSqlConnection();
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                string procedure = "[AO].[ExcelDodajUsera]";
                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                // This replaces the bracketed name passed to the constructor; both name the same
                // procedure in the AO schema.
                command.CommandText = "AO.ExcelDodajUsera";
                command.Parameters.AddWithValue("@login", user.Login);
                command.Parameters.AddWithValue("@haslo", user.Password);
                command.ExecuteNonQuery();
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się dodać użytkownika: " + error.Message);
                Nlog.nlog.Variables(2, "Nie udało się dodać nowego użytkownika" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się dodać nowego użytkownika" + error.Message);
            }
            finally
            {
                SqlConnection.Close();
            }
            
           

        }

        /// <summary>
        /// Encrypts the login and password with LoginModel.keyAes and passes the encrypted text,
        /// not the plain text, to AO.ExcelLogowanie. The procedure returns the user id and admin
        /// flag through two output parameters, which are copied into a new UserLoginModel. On any
        /// error that model is returned without Id or isAdmin set.
        /// </summary>
        public static UserLoginModel CheckCredentials(string login,string password)
        {
            string procedure = "AO.ExcelLogowanie";
            int id = 0;
            bool isAdmin = false;
            UserLoginModel user = new UserLoginModel();
            try
            {
                string encodedLogin = AES.EncryptString(LoginModel.keyAes, login);
                string encodedPassword = AES.EncryptString(LoginModel.keyAes, password);
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@login", encodedLogin);
                command.Parameters.AddWithValue("@password", encodedPassword);

                SqlParameter paramOut = command.Parameters.AddWithValue("@result", SqlDbType.Int);
                paramOut.Direction = ParameterDirection.Output;
                SqlParameter paramOut2 = command.Parameters.AddWithValue("@isAdmin", SqlDbType.Bit);
                paramOut2.Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                // The output is read through its text: a NULL output is DBNull, whose text is "",
                // so int.Parse throws and the error path runs.
                id = int.Parse(paramOut.Value.ToString());
                isAdmin = Convert.ToBoolean(paramOut2.Value);

                user.Id = id;
                user.isAdmin = isAdmin;

            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się zweryfikować użytkownika: " + error.Message);
                Nlog.nlog.Variables(2, "Błąd! Nie udało się zweryfikować użytkownika" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się zweryfikować użytkownika" + error.Message);
            }

            return user;


        }

        /// <summary>
        /// The connection is opened outside the try, so a failed Open throws to the caller instead
        /// of yielding an empty list. Errors while filling or mapping are logged, and the method
        /// returns the users added before the error.
        /// </summary>
        public static List<UserLoginModel> GetListOfUsers()
        {
            List<UserLoginModel> users = new List<UserLoginModel>();
            DataTable dataTable = new DataTable();
            string procedure = "AO.ExcelWyswietlUserow";
            if (SqlConnection.State == ConnectionState.Closed)
                SqlConnection.Open();
            SqlCommand command = new SqlCommand(procedure, SqlConnection);
            command.CommandType = CommandType.StoredProcedure;
            try
            {
                using (SqlDataAdapter dataAdapter = new SqlDataAdapter(command))
                {
                    dataAdapter.Fill(dataTable);
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    UserLoginModel user = new UserLoginModel();
                    user.Id = int.Parse(row["Id"].ToString());
                    user.Login = row["Login"].ToString();
                    user.Password = row["Password"].ToString();
                    // Convert.ToBoolean on text accepts only "true" or "false" in any letter case;
                    // a bit column's bool prints as "True" or "False", while a 0 or 1 integer
                    // column would throw here.
                    user.isAdmin = System.Convert.ToBoolean(row["IsSuperUser"].ToString());

                    users.Add(user);
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się pobrać listy użytkowników" +error.Message);
                Nlog.nlog.Variables(2, "Nie udało się pobrać listy użytkowników" +error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się pobrać listy użytkowników" +error.Message);
            }
            return users;

            

        }

        /// <summary>
        /// Only user.Id is sent to the procedure; the login and password in the model are ignored.
        /// </summary>
        public static void DeleteUser(UserLoginModel user)
        {

            string procedure = "AO.ExcelUsunUsera";
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@Id", user.Id);
                
                command.ExecuteNonQuery();
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się usunąć użytkownika" + error.Message);
                Nlog.nlog.Variables(2, "Nie udało się usunąć użytkownika" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się usunąć użytkownika" + error.Message);
            }
        }

        /// <summary>
        /// Sends the Id with both the login and the password from the model on every call, so both
        /// fields are passed even when only one of them has changed.
        /// </summary>
        public static void UpdateUser(UserLoginModel user)
        {
            string procedure = "AO.ExcelZmienUsera";
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@Id", user.Id);
                command.Parameters.AddWithValue("@nowyLogin", user.Login);
                command.Parameters.AddWithValue("@noweHaslo", user.Password);
                command.ExecuteNonQuery();
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się zmienić użytkownika" +error.Message);
                Nlog.nlog.Variables(2, "Nie udało się zmienić użytkownika" +error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się zmienić użytkownika" +error.Message);
            }
        }

        public static bool CheckUserExist(UserLoginModel user)
        {
            string procedure = "AO.ExcelSprawdzCzyUzytkownikIstnieje";
            bool isExist = false;
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@user", user.Login);
                SqlParameter param = command.Parameters.Add("@exist", SqlDbType.Bit);
                param.Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                isExist = Convert.ToBoolean(param.Value);
                
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się sprawdzić czy użytkownik istnieje" +error.Message);
                Nlog.nlog.Variables(2, "Nie udało się sprawdzić czy użytkownik istnieje" +error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się sprawdzić czy użytkownik istnieje" +error.Message);
            }

            return isExist;
        }

        /// <summary>
        /// Loads every row of the templates table and reads it by position: column 0 is the id and
        /// column 1 the template text, so the table's column order matters. GetDataTable catches
        /// its own query errors, so a failed query gives an empty list without this method's log
        /// lines.
        /// </summary>
        public static List<UserScheduleModel> GetPatterns()
        {
            List<UserScheduleModel> scheduleList = new List<UserScheduleModel>();
            try
            { 
                DataTable dataTable = GetDataTable("select * from [AO].[PRP_Excel2SQL_Queries] ");
                foreach (DataRow row in dataTable.Rows)
                {
                    UserScheduleModel schedule = new UserScheduleModel();
                    schedule.Szablon = row[1].ToString();
                    // int.Parse on the id's text; a NULL id prints as "" and throws, so the loop
                    // stops and the templates read so far are returned.
                    schedule.ScheduleId = int.Parse(row[0].ToString());
                    scheduleList.Add(schedule);
                }
            }
            catch(Exception error)
            {
                Console.WriteLine("Nie udało się pobrać szablonów" + error.Message);
                Nlog.nlog.Variables(2, "Nie udało się pobrać szablonów" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się pobrać szablonów" + error.Message);
            }

            return scheduleList;
        }

        /// <summary>
        /// Makes one procedure call per entry on the same open connection, with no transaction
        /// around them; an error part-way leaves the earlier pairs added and skips the rest.
        /// </summary>
        public static void AddPatternsForUser(List<UserScheduleModel> userSchedules)
        {
            string procedure = "AO.ExcelDodajSzablonDlaUsera";
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();

                foreach (UserScheduleModel userSchedule in userSchedules)
                {
                    SqlCommand command = new SqlCommand(procedure, SqlConnection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@userId", userSchedule.UserId);
                    command.Parameters.AddWithValue("@szablonId", userSchedule.ScheduleId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się dodać szablonu dla użytkownika" +  error.Message);
                Nlog.nlog.Variables(2, "Nie udało się dodać szablonu dla użytkownika" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się dodać szablonu dla użytkownika" + error.Message);
            }


        }

        /// <summary>
        /// Returns the template ids linked to user.Id, read from the SzablonId column.
        /// </summary>
        public static List<int> GetUserPatterns(UserLoginModel user)
        {
            List<int> userSchedules = new List<int>();
            string procedure = "AO.ExcelWyswietlWszystkieSzablonyUsera";
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();

                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.AddWithValue("@userId", user.Id);
                DataTable dataTable = new DataTable();
                using (SqlDataAdapter dataAdapter = new SqlDataAdapter(command))
                {
                    dataAdapter.Fill(dataTable);
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    // The (int) unboxing requires the column to arrive as SQL int; a bigint or
                    // NULL value throws, and the ids read so far are returned.
                    int scheduleId = (int)row["SzablonId"];
                    userSchedules.Add(scheduleId);
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się pobrać szablonów dla użytkownika" + error.Message);
                Nlog.nlog.Variables(2, "Nie udało się pobrać szablonów dla użytkownika" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się pobrać szablonów dla użytkownika" + error.Message);
            }

            return userSchedules;
        }

        /// <summary>
        /// Works like AddPatternsForUser with the removal procedure: one call per userId and
        /// template pair, no transaction, and a failure stops the remaining removals.
        /// </summary>
        public static void DeletePatternsForUser(List<UserScheduleModel> userSchedules)
        {
            string procedure = "AO.[ExcelUsunSzablonDlaUsera]";
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();

                foreach (UserScheduleModel userSchedule in userSchedules)
                {
                    SqlCommand command = new SqlCommand(procedure, SqlConnection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@userId", userSchedule.UserId);
                    command.Parameters.AddWithValue("@szablonId", userSchedule.ScheduleId);

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się usunąć szablonów dla usera" + error.Message);
                Nlog.nlog.Variables(2, "Nie udało się usunąć szablonów dla usera" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się usunąć szablonów dla usera" + error.Message);
            }


        }

        /// <summary>
        /// Returns the Preg_Name column of each row the procedure gives for userId; a NULL name
        /// becomes "", and an error returns the names collected before it.
        /// </summary>
        public static List<string> GetUserPatternsNames(int userId)
        {
            List<string> patternNames = new List<string>();
            string procedure = "AO.ExcelWyswietlNazwySzablonow";

            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();
                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@userId", userId);
                DataTable dataTable = new DataTable();
                using (SqlDataAdapter dataAdapter = new SqlDataAdapter(command))
                {
                    dataAdapter.Fill(dataTable);
                }

                foreach (DataRow row in dataTable.Rows)
                {
                    string patternName = row["Preg_Name"].ToString();
                    patternNames.Add(patternName);
                }
            }
            catch(Exception error)
            {
                Console.WriteLine("Nie udało się usunąć szablonów dla usera" + error.Message);
                Nlog.nlog.Variables(2, "Nie udało się usunąć szablonów dla usera" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się usunąć szablonów dla usera" + error.Message);
            }


            return patternNames;
        }

        /// <summary>
        /// Returns the text stored for the named template through an output parameter, or "" on
        /// error.
        /// </summary>
        public static string GetScheduleText(string scheduleName)
        {
            string procedure = "AO.[ExcelWyswietlZawartoscSzablonu]";
            string query = "";
            try
            {
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();

                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@szablonName", scheduleName);

                // A size of -1 declares varchar(max), so template text longer than 8000 characters
                // is not cut off.
                SqlParameter queryParam = command.Parameters.Add("@result", SqlDbType.VarChar, -1);
                queryParam.Direction = ParameterDirection.Output;
                command.ExecuteNonQuery();
                // A NULL output is DBNull, whose text is "", so a missing template also gives an
                // empty string.
                query = queryParam.Value.ToString();

            }
            catch (Exception error)
            {
                Console.WriteLine("Nie udało się wyświetlić zawartości Szablonu" + error.Message);
                Nlog.nlog.Variables(2, "Nie udało się wyświetlić zawartości Szablonu" + error.Message, 0);
                NLog.LogManager.GetLogger("Both").Error("Nie udało się wyświetlić zawartości Szablonu" + error.Message);
            }

            return query;
        }

        /// <summary>
        /// Sends the login and password to the procedure exactly as given; a failure is written
        /// only to the "Both" logger, with no console or Nlog.nlog output.
        /// </summary>
        public static void InsertAdminToDb(string login, string password)
        {
            try
            {
                string procedure = "AO.[ExcelDodajAdmina]";
                if (SqlConnection.State == ConnectionState.Closed)
                    SqlConnection.Open();

                SqlCommand command = new SqlCommand(procedure, SqlConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@login", login);
                command.Parameters.AddWithValue("@password", password);
                command.ExecuteNonQuery();
            }
            catch(Exception e)
            {
                NLog.LogManager.GetLogger("Both").Error("Nie udało się dodać konta admina" + e.Message);
            }

        }
    }
}
