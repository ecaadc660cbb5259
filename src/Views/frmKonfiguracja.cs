namespace ExcelToSQLApplication.Views
{
    using System;
    using System.Windows.Forms;
    using ExcelToSQLApplication.Controllers;
    using ExcelToSQLApplication.Models;

    /// <summary>
    /// Connection settings: writes them to the registry in the form loadSQLConfigurationFromRejestr
    /// reads, with the SQL login and password encrypted.
    /// </summary>
    public class frmKonfiguracja : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        public TextBox serwerBox;
        public TextBox bazaBox;
        public TextBox loginBox;
        public TextBox hasloBox;
        private Button zapiszButton;
        private Button anulujButton;

        public frmKonfiguracja()
        {
            InitializeComponent();
            serwerBox.Text = Convert.ToString(Program.rejestr.GetValue("SQLserver"));
            bazaBox.Text = Convert.ToString(Program.rejestr.GetValue("SQLdatabase"));
            loginBox.Text = LoginModel.loginSQL;
        }

        private void zapiszButton_Click(object sender, EventArgs e)
        {
            Program.rejestr.SetValue("SQLserver", serwerBox.Text);
            Program.rejestr.SetValue("SQLdatabase", bazaBox.Text);
            Program.rejestr.SetValue("LoginSQL", AES.EncryptString(LoginModel.keyAes, loginBox.Text));
            Program.rejestr.SetValue("PasswordSQL", AES.EncryptString(LoginModel.keyAes, hasloBox.Text));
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
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.serwerBox = new System.Windows.Forms.TextBox();
            this.bazaBox = new System.Windows.Forms.TextBox();
            this.loginBox = new System.Windows.Forms.TextBox();
            this.hasloBox = new System.Windows.Forms.TextBox();
            this.zapiszButton = new System.Windows.Forms.Button();
            this.anulujButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 20);
            this.label1.Text = "Serwer SQL";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 20);
            this.label2.Text = "Baza danych";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(12, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 20);
            this.label3.Text = "Login SQL";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(12, 105);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 20);
            this.label4.Text = "Hasło SQL";
            // 
            // serwerBox
            // 
            this.serwerBox.Location = new System.Drawing.Point(128, 12);
            this.serwerBox.Name = "serwerBox";
            this.serwerBox.Size = new System.Drawing.Size(220, 22);
            this.serwerBox.TabIndex = 0;
            // 
            // bazaBox
            // 
            this.bazaBox.Location = new System.Drawing.Point(128, 42);
            this.bazaBox.Name = "bazaBox";
            this.bazaBox.Size = new System.Drawing.Size(220, 22);
            this.bazaBox.TabIndex = 1;
            // 
            // loginBox
            // 
            this.loginBox.Location = new System.Drawing.Point(128, 72);
            this.loginBox.Name = "loginBox";
            this.loginBox.Size = new System.Drawing.Size(220, 22);
            this.loginBox.TabIndex = 2;
            // 
            // hasloBox
            // 
            this.hasloBox.Location = new System.Drawing.Point(128, 102);
            this.hasloBox.Name = "hasloBox";
            this.hasloBox.PasswordChar = '*';
            this.hasloBox.Size = new System.Drawing.Size(220, 22);
            this.hasloBox.TabIndex = 3;
            // 
            // zapiszButton
            // 
            this.zapiszButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.zapiszButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.zapiszButton.ForeColor = System.Drawing.Color.White;
            this.zapiszButton.Location = new System.Drawing.Point(128, 138);
            this.zapiszButton.Name = "zapiszButton";
            this.zapiszButton.Size = new System.Drawing.Size(105, 32);
            this.zapiszButton.TabIndex = 4;
            this.zapiszButton.Text = "Zapisz";
            this.zapiszButton.UseVisualStyleBackColor = false;
            this.zapiszButton.Click += new System.EventHandler(this.zapiszButton_Click);
            // 
            // anulujButton
            // 
            this.anulujButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.anulujButton.Location = new System.Drawing.Point(243, 138);
            this.anulujButton.Name = "anulujButton";
            this.anulujButton.Size = new System.Drawing.Size(105, 32);
            this.anulujButton.TabIndex = 5;
            this.anulujButton.Text = "Anuluj";
            // 
            // frmKonfiguracja
            // 
            this.AcceptButton = this.zapiszButton;
            this.CancelButton = this.anulujButton;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(362, 184);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.serwerBox);
            this.Controls.Add(this.bazaBox);
            this.Controls.Add(this.loginBox);
            this.Controls.Add(this.hasloBox);
            this.Controls.Add(this.zapiszButton);
            this.Controls.Add(this.anulujButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "frmKonfiguracja";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Konfiguracja połączenia z bazą";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
