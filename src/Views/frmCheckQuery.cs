namespace ExcelToSQLApplication.Views
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Preview: the SQL that the run would send for the first data row.
    /// </summary>
    public class frmCheckQuery : Form
    {
        private System.ComponentModel.IContainer components = null;
        public TextBox podgladBox;

        public frmCheckQuery()
        {
            InitializeComponent();
            try
            {
                podgladBox.Text = frmExecuteQuery.PrzygotujZapytanie(frmExecuteQuery.firstRowIndex + 1);
            }
            catch (Exception ex)
            {
                podgladBox.Text = "Nie udało się przygotować zapytania: " + ex.Message;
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
            this.podgladBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // podgladBox
            // 
            this.podgladBox.BackColor = System.Drawing.Color.MidnightBlue;
            this.podgladBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.podgladBox.Font = new System.Drawing.Font("Times New Roman", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.podgladBox.ForeColor = System.Drawing.Color.White;
            this.podgladBox.Multiline = true;
            this.podgladBox.Name = "podgladBox";
            this.podgladBox.ReadOnly = true;
            this.podgladBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // frmCheckQuery
            // 
            this.ClientSize = new System.Drawing.Size(700, 400);
            this.Controls.Add(this.podgladBox);
            this.Name = "frmCheckQuery";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Podgląd zapytania SQL";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
