namespace ExcelToSQLApplication.Views
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using ExcelToSQLApplication.Controllers;
    using ExcelToSQLApplication.Models;

    /// <summary>
    /// The administrator's screen: users (logins and passwords stored AES-encrypted) and the
    /// templates each of them may run.
    /// </summary>
    public class frmUzytkownicy : Form
    {
        private List<UserLoginModel> uzytkownicy = new List<UserLoginModel>();
        private List<UserScheduleModel> szablony = new List<UserScheduleModel>();

        private System.ComponentModel.IContainer components = null;
        public ListBox uzytkownicyList;
        public TextBox loginBox;
        public TextBox hasloBox;
        private Button dodajButton;
        private Button zmienButton;
        private Button usunButton;
        public CheckedListBox szablonyList;
        private Button zapiszSzablonyButton;

        public frmUzytkownicy()
        {
            InitializeComponent();
            Wczytaj();
        }

        private static string Szyfruj(string tekst)
        {
            return AES.EncryptString(LoginModel.keyAes, tekst);
        }

        private UserLoginModel Wybrany
        {
            get { return uzytkownicyList.SelectedIndex < 0 ? null : uzytkownicy[uzytkownicyList.SelectedIndex]; }
        }

        private void Wczytaj()
        {
            uzytkownicy = SQL.GetListOfUsers();
            uzytkownicyList.Items.Clear();
            foreach (UserLoginModel uzytkownik in uzytkownicy)
                uzytkownicyList.Items.Add(AES.DecryptString(LoginModel.keyAes, uzytkownik.Login));
            szablony = SQL.GetPatterns();
            szablonyList.Items.Clear();
            foreach (UserScheduleModel szablon in szablony)
                szablonyList.Items.Add(szablon.Szablon);
        }

        private void uzytkownicyList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Wybrany == null) return;
            loginBox.Text = uzytkownicyList.SelectedItem.ToString();
            hasloBox.Text = "";
            List<int> wlasne = SQL.GetUserPatterns(Wybrany);
            for (int i = 0; i < szablony.Count; i++)
                szablonyList.SetItemChecked(i, wlasne.Contains(szablony[i].ScheduleId));
        }

        private void dodajButton_Click(object sender, EventArgs e)
        {
            UserLoginModel nowy = new UserLoginModel { Login = Szyfruj(loginBox.Text), Password = Szyfruj(hasloBox.Text) };
            if (SQL.CheckUserExist(nowy))
            {
                MessageBox.Show("Użytkownik o takim loginie już istnieje.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            SQL.AddUser(nowy);
            Wczytaj();
        }

        /// <summary>An empty password box keeps the old password.</summary>
        private void zmienButton_Click(object sender, EventArgs e)
        {
            UserLoginModel uzytkownik = Wybrany;
            if (uzytkownik == null) return;
            uzytkownik.Login = Szyfruj(loginBox.Text);
            if (hasloBox.Text != "")
                uzytkownik.Password = Szyfruj(hasloBox.Text);
            SQL.UpdateUser(uzytkownik);
            Wczytaj();
        }

        private void usunButton_Click(object sender, EventArgs e)
        {
            if (Wybrany == null) return;
            if (MessageBox.Show("Czy na pewno usunąć użytkownika " + uzytkownicyList.SelectedItem + "?", "Potwierdzenie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SQL.DeleteUser(Wybrany);
                Wczytaj();
            }
        }

        /// <summary>Adds the newly marked templates and removes the unmarked ones.</summary>
        private void zapiszSzablonyButton_Click(object sender, EventArgs e)
        {
            UserLoginModel uzytkownik = Wybrany;
            if (uzytkownik == null) return;
            List<int> wlasne = SQL.GetUserPatterns(uzytkownik);
            List<UserScheduleModel> dodane = new List<UserScheduleModel>();
            List<UserScheduleModel> usuniete = new List<UserScheduleModel>();
            for (int i = 0; i < szablony.Count; i++)
            {
                UserScheduleModel zmiana = new UserScheduleModel { UserId = uzytkownik.Id, ScheduleId = szablony[i].ScheduleId };
                if (szablonyList.GetItemChecked(i) && !wlasne.Contains(zmiana.ScheduleId)) dodane.Add(zmiana);
                if (!szablonyList.GetItemChecked(i) && wlasne.Contains(zmiana.ScheduleId)) usuniete.Add(zmiana);
            }
            SQL.AddPatternsForUser(dodane);
            SQL.DeletePatternsForUser(usuniete);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.uzytkownicyList = new System.Windows.Forms.ListBox();
            this.loginBox = new System.Windows.Forms.TextBox();
            this.hasloBox = new System.Windows.Forms.TextBox();
            this.dodajButton = new System.Windows.Forms.Button();
            this.zmienButton = new System.Windows.Forms.Button();
            this.usunButton = new System.Windows.Forms.Button();
            this.szablonyList = new System.Windows.Forms.CheckedListBox();
            this.zapiszSzablonyButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uzytkownicyList
            // 
            this.uzytkownicyList.Location = new System.Drawing.Point(12, 12);
            this.uzytkownicyList.Name = "uzytkownicyList";
            this.uzytkownicyList.Size = new System.Drawing.Size(200, 260);
            this.uzytkownicyList.TabIndex = 0;
            this.uzytkownicyList.SelectedIndexChanged += new System.EventHandler(this.uzytkownicyList_SelectedIndexChanged);
            // 
            // loginBox
            // 
            this.loginBox.Location = new System.Drawing.Point(12, 282);
            this.loginBox.Name = "loginBox";
            this.loginBox.Size = new System.Drawing.Size(200, 22);
            this.loginBox.TabIndex = 1;
            // 
            // hasloBox
            // 
            this.hasloBox.Location = new System.Drawing.Point(12, 310);
            this.hasloBox.Name = "hasloBox";
            this.hasloBox.PasswordChar = '*';
            this.hasloBox.Size = new System.Drawing.Size(200, 22);
            this.hasloBox.TabIndex = 2;
            // 
            // dodajButton
            // 
            this.dodajButton.Location = new System.Drawing.Point(12, 340);
            this.dodajButton.Name = "dodajButton";
            this.dodajButton.Size = new System.Drawing.Size(64, 30);
            this.dodajButton.TabIndex = 3;
            this.dodajButton.Text = "Dodaj";
            this.dodajButton.Click += new System.EventHandler(this.dodajButton_Click);
            // 
            // zmienButton
            // 
            this.zmienButton.Location = new System.Drawing.Point(80, 340);
            this.zmienButton.Name = "zmienButton";
            this.zmienButton.Size = new System.Drawing.Size(64, 30);
            this.zmienButton.TabIndex = 4;
            this.zmienButton.Text = "Zmień";
            this.zmienButton.Click += new System.EventHandler(this.zmienButton_Click);
            // 
            // usunButton
            // 
            this.usunButton.Location = new System.Drawing.Point(148, 340);
            this.usunButton.Name = "usunButton";
            this.usunButton.Size = new System.Drawing.Size(64, 30);
            this.usunButton.TabIndex = 5;
            this.usunButton.Text = "Usuń";
            this.usunButton.Click += new System.EventHandler(this.usunButton_Click);
            // 
            // szablonyList
            // 
            this.szablonyList.CheckOnClick = true;
            this.szablonyList.Location = new System.Drawing.Point(224, 12);
            this.szablonyList.Name = "szablonyList";
            this.szablonyList.Size = new System.Drawing.Size(260, 320);
            this.szablonyList.TabIndex = 6;
            // 
            // zapiszSzablonyButton
            // 
            this.zapiszSzablonyButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.zapiszSzablonyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.zapiszSzablonyButton.ForeColor = System.Drawing.Color.White;
            this.zapiszSzablonyButton.Location = new System.Drawing.Point(224, 340);
            this.zapiszSzablonyButton.Name = "zapiszSzablonyButton";
            this.zapiszSzablonyButton.Size = new System.Drawing.Size(260, 30);
            this.zapiszSzablonyButton.TabIndex = 7;
            this.zapiszSzablonyButton.Text = "Zapisz szablony użytkownika";
            this.zapiszSzablonyButton.UseVisualStyleBackColor = false;
            this.zapiszSzablonyButton.Click += new System.EventHandler(this.zapiszSzablonyButton_Click);
            // 
            // frmUzytkownicy
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(496, 382);
            this.Controls.Add(this.uzytkownicyList);
            this.Controls.Add(this.loginBox);
            this.Controls.Add(this.hasloBox);
            this.Controls.Add(this.dodajButton);
            this.Controls.Add(this.zmienButton);
            this.Controls.Add(this.usunButton);
            this.Controls.Add(this.szablonyList);
            this.Controls.Add(this.zapiszSzablonyButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "frmUzytkownicy";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Użytkownicy i ich szablony";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
