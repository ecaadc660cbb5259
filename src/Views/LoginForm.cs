namespace ExcelToSQLApplication.Views
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using ExcelToSQLApplication.Controllers;
    using ExcelToSQLApplication.Models;

    /// <summary>
    /// Signs the user in. While the database has no user at all, the typed login and password
    /// become the first administrator.
    /// </summary>
    public class LoginForm : Form
    {
        public static UserLoginModel currentUser;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label label2;
        public TextBox loginBox;
        public TextBox hasloBox;
        private Button zalogujButton;

        public LoginForm()
        {
            InitializeComponent();
        }

        private void zalogujButton_Click(object sender, EventArgs e)
        {
            if (!SQL.GetListOfUsers().Any())
            {
                SQL.InsertAdminToDb(AES.EncryptString(LoginModel.keyAes, loginBox.Text), AES.EncryptString(LoginModel.keyAes, hasloBox.Text));
            }
            UserLoginModel user = SQL.CheckCredentials(loginBox.Text, hasloBox.Text);
            if (user.Id == 0)
            {
                MessageBox.Show("Błędny login lub hasło.", "Logowanie", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            user.Login = loginBox.Text;
            currentUser = user;
            Program.user = user.Login;
            DialogResult = DialogResult.OK;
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.loginBox = new System.Windows.Forms.TextBox();
            this.hasloBox = new System.Windows.Forms.TextBox();
            this.zalogujButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 20);
            this.label1.Text = "Login";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 20);
            this.label2.Text = "Hasło";
            // 
            // loginBox
            // 
            this.loginBox.Location = new System.Drawing.Point(98, 12);
            this.loginBox.Name = "loginBox";
            this.loginBox.Size = new System.Drawing.Size(200, 22);
            this.loginBox.TabIndex = 0;
            // 
            // hasloBox
            // 
            this.hasloBox.Location = new System.Drawing.Point(98, 42);
            this.hasloBox.Name = "hasloBox";
            this.hasloBox.PasswordChar = '*';
            this.hasloBox.Size = new System.Drawing.Size(200, 22);
            this.hasloBox.TabIndex = 1;
            // 
            // zalogujButton
            // 
            this.zalogujButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.zalogujButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.zalogujButton.ForeColor = System.Drawing.Color.White;
            this.zalogujButton.Location = new System.Drawing.Point(98, 76);
            this.zalogujButton.Name = "zalogujButton";
            this.zalogujButton.Size = new System.Drawing.Size(200, 32);
            this.zalogujButton.TabIndex = 2;
            this.zalogujButton.Text = "Zaloguj";
            this.zalogujButton.UseVisualStyleBackColor = false;
            this.zalogujButton.Click += new System.EventHandler(this.zalogujButton_Click);
            // 
            // LoginForm
            // 
            this.AcceptButton = this.zalogujButton;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(312, 122);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.loginBox);
            this.Controls.Add(this.hasloBox);
            this.Controls.Add(this.zalogujButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Logowanie";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
