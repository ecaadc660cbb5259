// Stand-in for DevExpress.XtraEditors (no registry here serves it): ListBoxControl, SimpleButton and
// LabelControl on top of WinForms' ListBox, Button and Label, with only the members the program uses.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class AppearanceOptions
    {
        private readonly AppearanceObject owner;
        private bool useBackColor;
        private bool useFont;

        internal AppearanceOptions(AppearanceObject owner) { this.owner = owner; }

        public bool UseBackColor { get { return useBackColor; } set { useBackColor = value; owner.Apply(); } }
        public bool UseFont { get { return useFont; } set { useFont = value; owner.Apply(); } }
    }

    /// <summary>Colour and font that reach the control once their Use option is set.</summary>
    public class AppearanceObject
    {
        private readonly Control control;
        private Color backColor;
        private Font font;

        internal AppearanceObject(Control control)
        {
            this.control = control;
            Options = new AppearanceOptions(this);
        }

        public AppearanceOptions Options { get; }
        public Color BackColor { get { return backColor; } set { backColor = value; Apply(); } }
        public Font Font { get { return font; } set { font = value; Apply(); } }

        internal void Apply()
        {
            if (Options == null) return;
            if (Options.UseBackColor) control.BackColor = backColor;
            if (Options.UseFont && font != null) control.Font = font;
        }
    }

    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public ListBoxControl() { Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; }
        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, while in DevExpress they mark the start
        /// and end of initialisation so the control can hold back its updates until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; }
    }

    public class LabelControl : Label
    {
        public LabelControl() { Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; }
    }
}
