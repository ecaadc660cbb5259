namespace ExcelToSQLApplication.Views
{
    using System;
    using System.Windows.Forms;
    using ExcelToSQLApplication.Controllers;

    /// <summary>
    /// The main window after the login. The constructor touches neither the database nor other
    /// windows, because frmExecuteQuery creates one in a field initializer.
    /// </summary>
    public class frmMenu : Form
    {
        private System.ComponentModel.IContainer components = null;
        public Label polaczenieLabel;
        private Button importButton;
        private Button uzytkownicyButton;

        public frmMenu()
        {
            InitializeComponent();
        }

        private void frmMenu_Load(object sender, EventArgs e)
        {
            polaczenieLabel.Text = "Połączenie:" + SQL.SQL_hostname() + SQL.SQL_username();
            uzytkownicyButton.Visible = LoginForm.currentUser.isAdmin;
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            using (frmExecuteQuery frmView = new frmExecuteQuery())
            {
                frmView.ShowDialog(this);
            }
        }

        private void uzytkownicyButton_Click(object sender, EventArgs e)
        {
            using (frmUzytkownicy frmView = new frmUzytkownicy())
            {
                frmView.ShowDialog(this);
            }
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
            this.polaczenieLabel = new System.Windows.Forms.Label();
            this.importButton = new System.Windows.Forms.Button();
            this.uzytkownicyButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // polaczenieLabel
            // 
            this.polaczenieLabel.Location = new System.Drawing.Point(12, 12);
            this.polaczenieLabel.Name = "polaczenieLabel";
            this.polaczenieLabel.Size = new System.Drawing.Size(420, 40);
            // 
            // importButton
            // 
            this.importButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.importButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.importButton.ForeColor = System.Drawing.Color.White;
            this.importButton.Location = new System.Drawing.Point(12, 60);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(200, 40);
            this.importButton.TabIndex = 0;
            this.importButton.Text = "Import z pliku Excel";
            this.importButton.UseVisualStyleBackColor = false;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // uzytkownicyButton
            // 
            this.uzytkownicyButton.BackColor = System.Drawing.Color.MidnightBlue;
            this.uzytkownicyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.uzytkownicyButton.ForeColor = System.Drawing.Color.White;
            this.uzytkownicyButton.Location = new System.Drawing.Point(232, 60);
            this.uzytkownicyButton.Name = "uzytkownicyButton";
            this.uzytkownicyButton.Size = new System.Drawing.Size(200, 40);
            this.uzytkownicyButton.TabIndex = 1;
            this.uzytkownicyButton.Text = "Użytkownicy";
            this.uzytkownicyButton.UseVisualStyleBackColor = false;
            this.uzytkownicyButton.Click += new System.EventHandler(this.uzytkownicyButton_Click);
            // 
            // frmMenu
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(444, 114);
            this.Controls.Add(this.polaczenieLabel);
            this.Controls.Add(this.importButton);
            this.Controls.Add(this.uzytkownicyButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "frmMenu";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Excel2SQL SXZ117 - Menu";
            this.Load += new System.EventHandler(this.frmMenu_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
