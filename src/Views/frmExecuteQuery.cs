/*
 * Loads the first sheet of a chosen Excel workbook, maps its header row to column letters, and
 * runs an SQL template once per data row, with each {Header} placeholder filled from that row's
 * cell. Templates are read from and saved to a database table by name, and the last query and
 * template name are also kept in the registry for the next start. A run first checks that every
 * placeholder names a loaded header, then builds each row's SQL with PrzygotujZapytanie and
 * executes it on the shared connection, while a progress form runs on its own thread. The loaded
 * sheet and the query text are kept in public static fields, so the static helpers can read them
 * and they outlive one instance of the form; a sheet must be loaded before a check or run can
 * pass. Licence and admin checks disable template editing, and the licence check can stop a run
 * early.
 */
namespace ExcelToSQLApplication.Views
{
    using ClosedXML.Excel;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using ExcelToSQLApplication.Properties;
    

    public class frmExecuteQuery : Form
    {
        /// <summary>
        /// Mirrors queryTextBox through its TextChanged handler. This is the text that is
        /// validated, run and saved, so it can also hold the hint text.
        /// </summary>
        public static string Query = "";
        /// <summary>
        /// Text as last loaded from or saved to a template. On closing it is compared with the box
        /// to detect unsaved edits.
        /// </summary>
        public static string CurrentQuery = "";
        /// <summary>
        /// Hint shown in an empty query box. RemoveText and AddText swap it in and out on focus
        /// changes.
        /// </summary>
        public static string emptyQueryMessage = "Wpisz zapytanie SQL tutaj...";

        private const MessageBoxOptions TopMostOption = (MessageBoxOptions)0x40000;

        private string filePath = null;

        /// <summary>
        /// Set by a successful sheet load and read by the run and by the static helpers. When a
        /// load fails partway, the fields set before the failure keep their new values.
        /// </summary>
        public static XLWorkbook workbook;
        public static IXLWorksheet worksheet;
        public static IXLRangeRows rowsRange;
        public static IXLRangeColumns columnsRange;
        public static int lastUsedColumn;
        public static int firstUsedColumn;
        /// <summary>
        /// Sheet row number of the header row. For a header on row 3 the run skips rows 2 and 3 and
        /// starts at row 4.
        /// </summary>
        public static int firstRowIndex;
        /// <summary>
        /// Last used sheet row, which is the inclusive upper bound of the run loop.
        /// </summary>
        public static int lastRowUsed;

        /// <summary>
        /// Header names in column order. An empty list means no usable sheet is loaded, and
        /// checkExecutingConditions refuses on that.
        /// </summary>
        public static List<string> listaNazwKolumn = new List<string>();
        /// <summary>
        /// Header to column letter, read by PrzygotujZapytanie. It is null until the first load
        /// attempt.
        /// </summary>
        public static Dictionary<string, string> map = null;

        public static ExcelToSQLApplication.Models.UserLoginModel currentUser;

        public frmMenu po = new frmMenu();

        private System.ComponentModel.IContainer components = null;
        private Button chooseExcelFileButton;
        private TextBox pathBox;
        private Button startQueryButton;
        private Button checkQueryButton;
        public TextBox queryTextBox;
        private Button button1;
        private Button button2;
        private ComboBox comboBox1;
        private DevExpress.XtraEditors.ListBoxControl columnsList;
        private DevExpress.XtraEditors.SimpleButton textQbtn;
        private DevExpress.XtraEditors.SimpleButton liczbaQbtn;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;

        public frmExecuteQuery()
        {
            // Must run first, because every control used below is created here.
            InitializeComponent();
            checkQueryButton.FlatAppearance.BorderSize = 1;
            checkQueryButton.FlatAppearance.BorderColor = System.Drawing.Color.DarkBlue;
            // Fills the template list before the saved name is selected. A saved name that is no
            // longer in the list selects nothing.
            PobierzProcedury();
            try
            {
                // If the registry value is missing, GetValue returns null and ToString throws, so
                // the catch leaves the box empty. The template is chosen first, because choosing it
                // loads its text, and the saved query, edits included, then takes its place.
                comboBox1.SelectedItem = Program.rejestr.GetValue("Last_QueryName").ToString();
                queryTextBox.Text = Program.rejestr.GetValue("Last_Query").ToString();
                // Marks the restored text as not edited, so closing right away does not ask to
                // save.
                CurrentQuery = queryTextBox.Text;
            }
            catch
            {
                queryTextBox.Text = "";
            }
            queryTextBox.GotFocus += RemoveText;
            queryTextBox.LostFocus += AddText;
            // Query is static and can still hold a previous instance's text. When the box stays
            // empty, TextChanged does not fire, so the value is reset here.
            Query = queryTextBox.Text;
            //demo
            if (!ExcelToSQLApplication.Controllers.IN_Demo.CheckFirma(ExcelToSQLApplication.Models.LoginModel.licence))
            {
                comboBox1.Enabled = false;
                button2.Enabled = false;
                button1.Enabled = false;
                this.Text = "Excel To SQL SXZ117(DEMO)";
            }
        }

        /// <summary>
        /// Refills the template combo with the names stored for the logged-in user. Clearing first
        /// keeps repeated calls from adding duplicates. On failure only a message is shown and the
        /// list stays cleared.
        /// </summary>
        private void PobierzProcedury()
        {
            try
            {
                comboBox1.Items.Clear();

                List<string> lst = ExcelToSQLApplication.Controllers.SQL.GetUserPatternsNames(LoginForm.currentUser.Id);
                foreach (var item in lst)
                {
                    comboBox1.Items.Add(item);
                }
            }
            catch
            {
                MessageBox.Show("Nie udało się pobrać historyczne Zapytania.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Lets the user pick a workbook and reloads every static sheet field from it. Cancelling
        /// the dialog leaves the earlier sheet in place.
        /// </summary>
        private void chooseExcelFileButton_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "Excel Files|*.xls;*.xlsx;*.xlsm";
                    openFileDialog.FilterIndex = 2;
                    openFileDialog.RestoreDirectory = true;

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        filePath = openFileDialog.FileName;
                        pathBox.Text = filePath;

                        ///Wgranie arkusza excel do pamięci
                        try
                        {
                            workbook = new XLWorkbook(filePath);
                            // Worksheet(1) is the first sheet of the workbook. Other sheets are
                            // never read.
                            worksheet = workbook.Worksheet(1);
                            // A sheet with no used cells has no used range, so this step fails and
                            // the inner catch reports the load as failed.
                            rowsRange = worksheet.RangeUsed().RowsUsed();
                            columnsRange = worksheet.RangeUsed().ColumnsUsed();

                            // Row and column numbers are sheet coordinates, not offsets into the
                            // used range.
                            firstRowIndex = worksheet.FirstRowUsed().RowNumber();
                            lastUsedColumn = worksheet.LastColumnUsed().ColumnNumber();
                            firstUsedColumn = worksheet.FirstColumnUsed().ColumnNumber();
                            lastRowUsed = worksheet.LastRowUsed().RowNumber();

                            listaNazwKolumn = new List<string>();
                            map = new Dictionary<string, string>();
                            // Maps each non-empty header in the first used row to its column
                            // letter, for example "Nazwa" -> "B". Cell numbers count from the top of
                            // the used range, so Cell(1) is that row. Columns with a blank header
                            // are skipped. A duplicate header makes map.Add throw, and the sheet
                            // load is reported as failed.
                            foreach (var item in columnsRange)
                            {
                                if (!item.Cell(1).GetValue<string>().Equals(""))
                                {
                                    listaNazwKolumn.Add(item.Cell(1).GetValue<string>());

                                    map.Add(item.Cell(1).GetValue<string>(), item.ColumnLetter());
                                }
                            }

                            // Rebinding to the new list shows this sheet's headers in the column
                            // picker.
                            columnsList.DataSource = listaNazwKolumn;
                            columnsList.Refresh();

                            //Logowanie
                            ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, "Udane wczytanie arkusza o ścieżce: " + filePath, 0);
                            NLog.LogManager.GetLogger("Both").Info("Wczytywanie arkusza Excel");
                        }
                        catch (Exception ex)
                        {
                            //Logowanie
                            ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, "Nieudane wczytanie arkusza o ścieżce: " + filePath + ", treść: " + ex.Message, 0);
                            NLog.LogManager.GetLogger("Both").Info("Błąd wczytywania arkusza Excel");
                            // The headers of an earlier sheet must not stay with this one.
                            listaNazwKolumn = new List<string>();
                            columnsList.DataSource = listaNazwKolumn;

                            MessageBox.Show("Wczytanie arkusza nie powiodło się.", "Błąd wczytywania arkusza", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by failures outside the sheet load, such as the file dialog itself,
                // and these are written to the console only.
                Console.WriteLine(ex.Message);
            }
            // Runs even when loading failed, and then lists no headers.
            foreach (string item in listaNazwKolumn)
            {
                Console.WriteLine("Nazwa kolumny: " + item);
            }
        }

        /// <summary>
        /// Clears the hint when the box gets focus, so typing starts in an empty box.
        /// </summary>
        public void RemoveText(object sender, EventArgs e)
        {
            if (queryTextBox.Text == emptyQueryMessage)
            {
                queryTextBox.Text = "";
            }
        }
        /// <summary>
        /// Restores the hint when the box loses focus with only whitespace in it. Through
        /// TextChanged this also sets Query to the hint.
        /// </summary>
        public void AddText(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(queryTextBox.Text))
                queryTextBox.Text = emptyQueryMessage;
        }

        /// <summary>
        /// Runs the query once for each data row. Validation and a confirmation come first. Every
        /// exit from the loop logs, stops the progress thread and shows a message.
        /// </summary>
        private void startQueryButton_Click(object sender, EventArgs e)
        {
            //demo
            ExcelToSQLApplication.Controllers.IN_Demo.CountStart();
            // Starts true, so rows before row 10 run without a licence check.
            bool demo = true;

            // The query and its template name are saved before validation, so they persist for the
            // next start even when the run is refused. The program's own key is used, so no new
            // handle is opened on each click.
            Program.rejestr.SetValue("Last_Query", queryTextBox.Text);
            Program.rejestr.SetValue("Last_QueryName", comboBox1.SelectedItem?.ToString() ?? "");

            // Validation comes after the registry save and before the confirmation prompt.
            if (!checkExecutingConditions())
            {
                return;
            }

            DialogResult result = MessageBox.Show("Wykonać zapytania na bazie danych?", "Potwierdzenie", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (result == DialogResult.Yes)
            {
                int incorrect_counter = 0;
                int correct_counter = 0;

                //Logowanie zdarzenia
                ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, "Wystartowano wysyłanie zapytań SQL do bazy", 0);
                NLog.LogManager.GetLogger("Both").Info("Wysyłanie zapytań SQL");

                // The progress form runs on its own thread with this message as its argument.
                // Every exit path below aborts that thread after a short sleep.
                Program.t = new Thread(new ParameterizedThreadStart(Program.startForm));
                Program.t.Start("Wykonywanie zapytań SQL...");

                //maksymalny numer wiersza w którym są dane
                for (int i = 2; i <= lastRowUsed; i++)
                {
                    // The licence is checked once, on row 10. If the check fails, the data rows up
                    // to row 9 (eight at most) have already run and the else branch stops the loop.
                    if (i == 10)
                    {
                        demo = ExcelToSQLApplication.Controllers.IN_Demo.CheckFirma(ExcelToSQLApplication.Models.LoginModel.licence);
                    }
                    if (demo)
                    {
                        // The header row and the empty rows above it are not data.
                        if (i <= firstRowIndex)
                            continue;
                        try
                        {
                            string query = PrzygotujZapytanie(i);

                            // No transaction is set on the command, so each row's statement stands
                            // alone. Rows executed before a failing row are not undone.
                            SqlCommand command = new SqlCommand(query);
                            command.Connection = ExcelToSQLApplication.Controllers.SQL.SqlConnection;

                            command.ExecuteNonQuery();
                            //Logowanie zdarzenia wysłania zapytania SQL
                            ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, $"Wiersz w pliku excel: {i}, treść zapytania: {query}", 0);
                            NLog.LogManager.GetLogger("Both").Info("Wykonano zapytanie SQL");

                            correct_counter++;
                        }
                        catch (Exception ex)
                        {
                            // An error whose message contains this text is reported as an empty
                            // cell in row i. The row is skipped, counted neither as correct nor as
                            // incorrect, and the run goes on.
                            if (ex.Message.Contains("na pustym odwołaniu"))
                            {
                                MessageBox.Show($"Importowany plik posiada pustą wartość kolumny w wierszu {i}", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostOption);
                                ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, $"Wiersz {i} w pliku Excel posiada pustą wartość", 0);
                                NLog.LogManager.GetLogger("Both").Info("Pusta wartość w wierszu");
                                continue;
                            }
                            else
                            {
                            
                                // Any other error ends the whole run. The row is counted, the
                                // totals are logged, and the database message is shown.
                                incorrect_counter++;

                                //Logowanie zdarzenia z błędem
                                ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, $"Numer wiersza: {i}, treść błędu zwróconego przez bazę danych: {ex.Message}", 0);
                                NLog.LogManager.GetLogger("Both").Info("Błąd podczas wykonywania zapytania SQL");
                                Thread.Sleep(50);

                                //Zakończenie
                                ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, $"Ilość poprawnie wykonanych wierszy: {correct_counter}, błęnie: {incorrect_counter}", 0);
                                NLog.LogManager.GetLogger("Both").Info("Zakończenie procesu wysyłania zapytań SQL");
                                MessageBox.Show(this, "Wystąpił błąd podczas wykonywania zapytania SQL:\n" + ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMostOption);

                                Thread.Sleep(200);
                                Program.t.Abort();
                                return;
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(200);
                        Program.t.Abort();
                        MessageBox.Show("Używasz wersje demo. Możesz importować do XL tylko 10 pierwszych wierszi z arkuszu Excel. W celu aktywacji aplikacji skontaktuj się z biurem Valdavan.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // Reached after the last row. The success message is shown even when rows were
                // skipped for empty cells.
                Thread.Sleep(200);
                Program.t.Abort();
                MessageBox.Show("Udało się pomyślnie wykonać zapytania SQL!", "Sukces!", MessageBoxButtons.OK, MessageBoxIcon.Information);

                //Zakończenie
                ExcelToSQLApplication.Controllers.Nlog.nlog.Variables(2, $"Ilość poprawnie wykonanych wierszy: {correct_counter}, błęnie: {incorrect_counter}", 0); 
                NLog.LogManager.GetLogger("Both").Info("Zakończenie procesu wysyłania zapytań SQL");
            }
        }


        /// <summary>
        /// The SQL that the run sends for sheet row i, and that the preview shows: every placeholder
        /// replaced by that row's cell.
        /// </summary>
        public static string PrzygotujZapytanie(int i)
        {
            string query = Query;

            // The balancing group captures the text between each pair of braces. In "insert into T
            // values ({_QNazwa}, {Cena})" the placeholders are "_QNazwa" and "Cena".
            Regex r = new Regex(@"(?<open>{).*?(?<final-open>})");
            MatchCollection matches = r.Matches(query);
            List<string> placeholders = matches.Cast<Match>().Select(m => m.Groups["final"].Value).ToList();

            // Replace substitutes every occurrence, so a placeholder used twice is filled on its
            // first pass. The later pass only reads the same cell again.
            foreach (var item in placeholders)
            {
                object value;
                // A "_Q" in the placeholder marks a text column. Every "_Q" is
                // removed to find the header, so "{_QNazwa}" reads column "Nazwa".
                // A header that does not resolve throws KeyNotFoundException,
                // which ends the whole run in startQueryButton_Click.
                if (item.Contains("_Q")) {
                    string strClean = item.Replace("_Q", "");
                    // i is a sheet row number, and map gives the header's column letter.
                    value = worksheet.Row(i).Cell(map[strClean]).Value;
                }
                else
                {
                    value = worksheet.Row(i).Cell(map[item]).Value;
                }

                // An empty cell becomes an unquoted SQL null, for text and number placeholders
                // alike.
                if (value.Equals(""))
                {
                    query = query.Replace("{" + item + "}", "null");
                }
                else
                {
                    if (item.Contains("_Q"))
                    {
                        // Text values are quoted with inner quotes doubled, so O'Brien becomes
                        // 'O''Brien'.
                        query = query.Replace("{" + item + "}", "'" + Convert.ToString(value).Replace("'", "''") + "'");

                    }
                    else
                    {
                        query = query.Replace("{" + item + "}", FormatNumericValue(value));

                    }
                }
            }
            return query;
        }

        /// <summary>
        /// Builds the literal for a number placeholder. A non-string cell value is written with the
        /// invariant culture, so 12.5 stays "12.5" for SQL whatever the system's decimal separator.
        /// A string cell must parse as an invariant-culture number. "12.5" is returned trimmed, but
        /// "12,5" throws FormatException, and that stops the run like a database error.
        /// </summary>
        private static string FormatNumericValue(object value)
        {
            string text = value as string;
            if (text == null)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            decimal parsed;
            if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                throw new FormatException("Wartość kolumny liczbowej nie jest liczbą.");
            }
            // The trimmed text is returned rather than the parsed decimal, so " 1e3 " goes into
            // the SQL as 1e3.
            return text.Trim();
        }

        /// <summary>
        /// Opens the preview as a modal dialog, and only after the same checks a run needs have
        /// passed.
        /// </summary>
        private void checkQueryButton_Click(object sender, EventArgs e)
        {
            if (!checkExecutingConditions())
            {
                return;
            }
            frmCheckQuery frmView = new frmCheckQuery();
            frmView.ShowDialog();
        }

        /// <summary>
        /// Checks in this order: a sheet is loaded, every placeholder in Query resolves to a
        /// header, and the sheet has a row beyond the header. Each failure shows its own message
        /// and returns false.
        /// </summary>
        public static bool checkExecutingConditions()
        {
            //Sprawdzanie warunków, zwrócenie wyniku false, gdy nie są spełnione
            Regex r = new Regex(@"(?<open>{).*?(?<final-open>})");
            MatchCollection matches = r.Matches(Query);
            List<string> placeholders = matches.Cast<Match>().Select(m => m.Groups["final"].Value).ToList();

            List<string> unknown = new List<string>();


            if (!listaNazwKolumn.Any())
            {
                MessageBox.Show("Nie wczytano żadnego pliku Excel", " Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            foreach (var item in placeholders)
            {
                // A placeholder that matches a header directly passes. Otherwise "_Q" is stripped
                // and the result is tried again, so "{_QNazwa}" passes when "Nazwa" is a header.
                if (!listaNazwKolumn.Contains(item))
                {
                    if (!item.Contains("_Q"))
                    {
                        // Unknown number placeholders are reported with their braces. Unknown text
                        // placeholders are reported without them.
                        var str = "{" + item + "}";
                        unknown.Add(str);
                    }
                    else
                    {
                        string strClean = item.Replace("_Q", "");
                        if (!listaNazwKolumn.Contains(strClean))
                            unknown.Add(item);
                    }

                    continue;
                }

            }

            if (unknown.Count > 0)
            {
                MessageBox.Show("Podane kolumny w query są różne od tych wczytanych z pliku, błędne kolumny: " + string.Join(", ", unknown), "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }


            // Counts used rows, including the header. A header plus one data row gives 2, which
            // passes.
            var ilosc = rowsRange.Count();

            if (ilosc < 2)
            {
                MessageBox.Show("Plik Excel nie posiada żadnych wierszy danych do importu", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        private void queryTextBox_TextChanged(object sender, EventArgs e)
        {
            // Runs on every change, including text set by code, so Query always follows the box.
            Query = queryTextBox.Text;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Loads the template named by the combo's text and marks it as unedited. This also
            // fires when the constructor or button2_Click changes the selection.
            string str = ExcelToSQLApplication.Controllers.SQL.GetScheduleText(comboBox1.Text);
            queryTextBox.Text = str;
            CurrentQuery = str;
           
        }

        /// <summary>
        /// Creates a template from the current Query under a name asked for in a dialog. Names
        /// already in the table are refused. Every error is shown in full.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                frmProcedureName frmView = new frmProcedureName();
                frmView.ShowDialog();
                // A null name returns before the template list is refreshed.
                if(frmProcedureName.name == null) return;



                // An empty name skips the insert, and the list is still refreshed below.
                if (frmProcedureName.name != "")
                {
                    // Looks the name up with its quotes doubled. Any returned row means the name
                    // is taken.
                    DataTable dt = ExcelToSQLApplication.Controllers.SQL.GetDataTable("select Preg_Id from [AO].[PRP_Excel2SQL_Queries] where Preg_Name= '" + frmProcedureName.name.Replace("'", "''") + "'");

                    if (dt.Rows.Count < 1)
                    {
                        // Inserts the name, the query text, two current timestamps, the user and
                        // the session id.
                        ExcelToSQLApplication.Controllers.SQL.UpdateQuery(@" insert into [AO].[PRP_Excel2SQL_Queries] 
                          values    ( 
                    '"+ frmProcedureName.name.Replace("'", "''") + "','" + Query.Replace("'", "''") + "',GETDATE(),GETDATE(),'" + Convert.ToString(Program.user).Replace("'", "''") + @"'," + ExcelToSQLApplication.Controllers.SQL.SQL_SPID() + @"
                    
 
                      )");
                        // Clearing the selection fires comboBox1_SelectedIndexChanged, which
                        // overwrites the box with the loaded text. The saved copy then restores
                        // the user's query and marks it as saved.
                        string temp = Query;
                        comboBox1.SelectedItem = null;
                        comboBox1.SelectedText = frmProcedureName.name;
                        queryTextBox.Text = temp;
                        CurrentQuery = temp;
                        // Reset so that the next use of the dialog starts from null.
                        frmProcedureName.name = null;
                    }
                    else
                    {
                        MessageBox.Show("Zapytanie z taką nazwą już istnieje!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }


                }
                PobierzProcedury();

            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Saves over a template only when one is picked from the list. A typed name leaves
        /// SelectedIndex at -1, and nothing happens.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (comboBox1.SelectedIndex != -1)
            {
                DialogResult result = MessageBox.Show("Czy na pewno chcesz zaktualizować istniejące zapytanie? (" + comboBox1.Text + ")", "Info", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (result == DialogResult.Yes)
                {

                    UpdateQuery();

                }

            }


        }

        private void frmExecuteQuery_Load(object sender, EventArgs e)
        {
            InitializeToolTips();

            // Users who are not admins get a read-only query box and cannot create, save or retype
            // placeholders. This comes on top of any demo restrictions set in the constructor.
            if (!LoginForm.currentUser.isAdmin)
            {
                button2.Enabled = false;
                button1.Enabled = false;
                textQbtn.Enabled = false;
                liczbaQbtn.Enabled = false;
                queryTextBox.ReadOnly = true;
            }


        }

        /// <summary>
        /// Writes Query, the time, the user and the session id to the row named by the combo text.
        /// A name with no row in the table updates nothing.
        /// </summary>
        private void UpdateQuery()
        {

            ExcelToSQLApplication.Controllers.SQL.UpdateQuery(@" update [AO].[PRP_Excel2SQL_Queries] set 
                    Preg_TextReg = '" + Query.Replace("'", "''") + @"',
                    Preg_ModData = getdate(),
                    Preg_User ='" + Convert.ToString(Program.user).Replace("'", "''") + @"',
                    Preg_SPID = " + ExcelToSQLApplication.Controllers.SQL.SQL_SPID() + @"
                    where Preg_Name = '" + comboBox1.Text.Replace("'", "''") + "' ");

            
        }

        private void frmExecuteQuery_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Answering No closes the form without saving.
            if (CurrentQuery != queryTextBox.Text)
            {
                DialogResult result = MessageBox.Show("Czy zapisać query przed wyjściem? (" + comboBox1.Text + ")", "Info", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (result == DialogResult.Yes)
                {
                    // The update finds its row by name, so without a template of that name nothing
                    // would be saved: the window stays open with the edits.
                    if (!comboBox1.Items.Contains(comboBox1.Text))
                    {
                        MessageBox.Show("Nie wybrano istniejącego szablonu, zapytanie nie zostało zapisane.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;
                    }
                    Query = queryTextBox.Text;
                    UpdateQuery();
                }
            }
            // CurrentQuery is static, so it is cleared for the next instance of the form.
            CurrentQuery = "";
        }

        /// <summary>
        /// Marks the selected column as text by turning every "{Nazwa}" into "{_QNazwa}". When the
        /// query holds only the "_Q" form already, the text is left as it is.
        /// </summary>
        private void textQbtn_Click(object sender, EventArgs e)
        {
            var selectedItem = columnsList.SelectedItem;
            if (selectedItem == null)
            {
                MessageBox.Show("Nie wybrano żadnej kolumny", "Komunikat");
                return;
            }

            var currQueryText = queryTextBox.Text;
            if (string.IsNullOrWhiteSpace(currQueryText) || currQueryText.Equals(emptyQueryMessage))
            {
                MessageBox.Show("Pole query jest puste", "Komunikat");
                return;
            }

            var objTyp = selectedItem.ToString();
            var searchObj = "{" + objTyp + "}";
            var replaceObj = "{_Q" + objTyp + "}";
            if (!currQueryText.Contains(searchObj))
            {
                if (!currQueryText.Contains(replaceObj))
                {
                    MessageBox.Show("Nie ma takiej kolumny w query", "Komunikat");
                    return;
                }
            }

            queryTextBox.Text = currQueryText.Replace(searchObj, replaceObj);
        }

        /// <summary>
        /// Marks the selected column as a number by turning "{_QNazwa}" back into "{Nazwa}". When
        /// only the plain form is present, it returns without a message.
        /// </summary>
        private void liczbaQbtn_Click(object sender, EventArgs e)
        {
            var selectedItem = columnsList.SelectedItem;
            if (selectedItem == null)
            {
                MessageBox.Show("Nie wybrano żadnej kolumny", "Komunikat");
                return;
            }

            var currQueryText = queryTextBox.Text;
            if (string.IsNullOrWhiteSpace(currQueryText) || currQueryText.Equals(emptyQueryMessage))
            {
                MessageBox.Show("Pole query jest puste", "Komunikat");
                return;
            }

            var objTyp = selectedItem.ToString();
            var searchObj = "{_Q" + objTyp + "}";
            var replaceObj = "{" + objTyp + "}";

            if (currQueryText.Contains(searchObj))
            {
                queryTextBox.Text = currQueryText.Replace(searchObj, replaceObj);
            }
            else
            {
                if (currQueryText.Contains(replaceObj))
                {
                    return;
                }
                MessageBox.Show("Nie ma takiej kolumny w query", "Komunikat");
            }
        }

        /// <summary>
        /// Called from Load, which creates one ToolTip per form instance.
        /// </summary>
        private void InitializeToolTips()
        {
            ToolTip tip = new ToolTip();
            tip.SetToolTip(button2, "Tworzy nowy szablon");
            tip.SetToolTip(columnsList, "Dostępna lista pól z załadowanego arkusza excel");
            tip.SetToolTip(textQbtn, "Ustaw wybrane pole jako tekstowe");
            tip.SetToolTip(liczbaQbtn, "Ustaw wybrane pole jako liczbowe");
            tip.SetToolTip(button1, "Zapisz zmiany w query");
            tip.SetToolTip(startQueryButton, "Wykonaj polecenie sql");
            tip.SetToolTip(checkQueryButton, "Lupa powoduje podgląd przetworzonego zapytania sql");
            tip.SetToolTip(chooseExcelFileButton, "Wczytaj plik excel");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and positions the controls and wires the click, text, selection, load and closing
        /// handlers that the rest of the form relies on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmExecuteQuery));
            this.chooseExcelFileButton = new System.Windows.Forms.Button();
            this.pathBox = new System.Windows.Forms.TextBox();
            this.queryTextBox = new System.Windows.Forms.TextBox();
            this.startQueryButton = new System.Windows.Forms.Button();
            this.checkQueryButton = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.columnsList = new DevExpress.XtraEditors.ListBoxControl();
            this.textQbtn = new DevExpress.XtraEditors.SimpleButton();
            this.liczbaQbtn = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.columnsList)).BeginInit();
            this.SuspendLayout();
            // 
            // chooseExcelFileButton
            // 
            this.chooseExcelFileButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.chooseExcelFileButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chooseExcelFileButton.ForeColor = System.Drawing.Color.White;
            this.chooseExcelFileButton.Location = new System.Drawing.Point(721, 493);
            this.chooseExcelFileButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.chooseExcelFileButton.Name = "chooseExcelFileButton";
            this.chooseExcelFileButton.Size = new System.Drawing.Size(137, 34);
            this.chooseExcelFileButton.TabIndex = 12;
            this.chooseExcelFileButton.Text = "Wybierz plik Excel";
            this.chooseExcelFileButton.UseVisualStyleBackColor = false;
            this.chooseExcelFileButton.Click += new System.EventHandler(this.chooseExcelFileButton_Click);
            // 
            // pathBox
            // 
            this.pathBox.BackColor = System.Drawing.Color.MidnightBlue;
            this.pathBox.Font = new System.Drawing.Font("Times New Roman", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.pathBox.ForeColor = System.Drawing.Color.White;
            this.pathBox.Location = new System.Drawing.Point(12, 492);
            this.pathBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pathBox.MaximumSize = new System.Drawing.Size(1000, 600);
            this.pathBox.Multiline = true;
            this.pathBox.Name = "pathBox";
            this.pathBox.Size = new System.Drawing.Size(703, 35);
            this.pathBox.TabIndex = 11;
            this.pathBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // queryTextBox
            // 
            this.queryTextBox.BackColor = System.Drawing.Color.MidnightBlue;
            this.queryTextBox.Font = new System.Drawing.Font("Times New Roman", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.queryTextBox.ForeColor = System.Drawing.Color.White;
            this.queryTextBox.Location = new System.Drawing.Point(12, 48);
            this.queryTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.queryTextBox.MaximumSize = new System.Drawing.Size(1000, 1000);
            this.queryTextBox.Multiline = true;
            this.queryTextBox.Name = "queryTextBox";
            this.queryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.queryTextBox.Size = new System.Drawing.Size(844, 440);
            this.queryTextBox.TabIndex = 3;
            this.queryTextBox.TextChanged += new System.EventHandler(this.queryTextBox_TextChanged);
            // 
            // startQueryButton
            // 
            this.startQueryButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.startQueryButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.startQueryButton.ForeColor = System.Drawing.Color.White;
            this.startQueryButton.Location = new System.Drawing.Point(866, 445);
            this.startQueryButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.startQueryButton.Name = "startQueryButton";
            this.startQueryButton.Size = new System.Drawing.Size(151, 43);
            this.startQueryButton.TabIndex = 10;
            this.startQueryButton.Text = "Wykonaj polecenie";
            this.startQueryButton.UseVisualStyleBackColor = false;
            this.startQueryButton.Click += new System.EventHandler(this.startQueryButton_Click);
            // 
            // checkQueryButton
            // 
            this.checkQueryButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.checkQueryButton.BackgroundImage = global::ExcelToSQLApplication.Properties.Resources.lupa;
            this.checkQueryButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.checkQueryButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkQueryButton.ForeColor = System.Drawing.Color.White;
            this.checkQueryButton.Location = new System.Drawing.Point(920, 494);
            this.checkQueryButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.checkQueryButton.Name = "checkQueryButton";
            this.checkQueryButton.Size = new System.Drawing.Size(50, 50);
            this.checkQueryButton.TabIndex = 13;
            this.checkQueryButton.UseVisualStyleBackColor = false;
            this.checkQueryButton.Click += new System.EventHandler(this.checkQueryButton_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.MidnightBlue;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.Image = global::ExcelToSQLApplication.Properties.Resources.save_32x32;
            this.button1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button1.Location = new System.Drawing.Point(866, 398);
            this.button1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(151, 43);
            this.button1.TabIndex = 9;
            this.button1.Text = "Zapisz";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.MidnightBlue;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.ForeColor = System.Drawing.Color.White;
            this.button2.Location = new System.Drawing.Point(866, 12);
            this.button2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(151, 43);
            this.button2.TabIndex = 2;
            this.button2.Text = "Stwórz zapytanie ";
            this.button2.UseVisualStyleBackColor = false;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(12, 12);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(844, 30);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // columnsList
            // 
            this.columnsList.Location = new System.Drawing.Point(866, 96);
            this.columnsList.Name = "columnsList";
            this.columnsList.Size = new System.Drawing.Size(151, 229);
            this.columnsList.TabIndex = 0;
            // 
            // textQbtn
            // 
            this.textQbtn.Appearance.BackColor = System.Drawing.Color.MidnightBlue;
            this.textQbtn.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textQbtn.Appearance.Options.UseBackColor = true;
            this.textQbtn.Appearance.Options.UseFont = true;
            this.textQbtn.Location = new System.Drawing.Point(866, 349);
            this.textQbtn.Name = "textQbtn";
            this.textQbtn.Size = new System.Drawing.Size(71, 28);
            this.textQbtn.TabIndex = 7;
            this.textQbtn.Text = ">>Tekst";
            this.textQbtn.Click += new System.EventHandler(this.textQbtn_Click);
            // 
            // liczbaQbtn
            // 
            this.liczbaQbtn.Appearance.BackColor = System.Drawing.Color.MidnightBlue;
            this.liczbaQbtn.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.liczbaQbtn.Appearance.Options.UseBackColor = true;
            this.liczbaQbtn.Appearance.Options.UseFont = true;
            this.liczbaQbtn.Location = new System.Drawing.Point(947, 349);
            this.liczbaQbtn.Name = "liczbaQbtn";
            this.liczbaQbtn.Size = new System.Drawing.Size(71, 28);
            this.liczbaQbtn.TabIndex = 8;
            this.liczbaQbtn.Text = ">>Liczba";
            this.liczbaQbtn.Click += new System.EventHandler(this.liczbaQbtn_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point(867, 71);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(123, 16);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Lista dostępnych pól";
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.9F);
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Location = new System.Drawing.Point(895, 327);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(90, 16);
            this.labelControl2.TabIndex = 0;
            this.labelControl2.Text = "Wybierz format";
            // 
            // frmExecuteQuery
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1026, 548);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.liczbaQbtn);
            this.Controls.Add(this.textQbtn);
            this.Controls.Add(this.columnsList);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkQueryButton);
            this.Controls.Add(this.startQueryButton);
            this.Controls.Add(this.queryTextBox);
            this.Controls.Add(this.pathBox);
            this.Controls.Add(this.chooseExcelFileButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmExecuteQuery";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Excel2SQL SXZ117";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmExecuteQuery_FormClosing);
            this.Load += new System.EventHandler(this.frmExecuteQuery_Load);
            ((System.ComponentModel.ISupportInitialize)(this.columnsList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
