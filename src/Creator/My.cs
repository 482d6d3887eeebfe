using System;
using System.Windows.Forms;
using static Creator.Module;

namespace Creator
{
	/// <summary>
	/// Asks for an 8.3 name for a hotfix file. The caller shows the long name in
	/// l_datei_name_lang, sets tB_datei_name_kurz to it and reads tB_datei_name_kurz after OK.
	/// OK is enabled only while the short name has one dot, 1 to 8 characters before it and
	/// 1 to 3 after it, e.g. "Q123456.exe".
	/// </summary>
	public partial class My : System.Windows.Forms.Form
	{
		private Label l_lang;
		public Label l_datei_name_lang;
		private Label l_kurz;
		public TextBox tB_datei_name_kurz;
		private Button b_ok;
		private Button b_abbrechen;

		public My(WinNT_sif language)
		{
			InitializeComponent();
			SetLabel(this, language);
			tB_datei_name_kurz_TextChanged(null, null);
		}

		private void InitializeComponent()
		{
			l_lang = new Label { Name = "l_lang", TabIndex = 0 };
			l_lang.SetBounds(8, 8, 304, 16);
			l_datei_name_lang = new Label { Name = "l_datei_name_lang", TabIndex = 1, BorderStyle = BorderStyle.Fixed3D, AutoEllipsis = true };
			l_datei_name_lang.SetBounds(8, 26, 304, 20);
			l_kurz = new Label { Name = "l_kurz", TabIndex = 2 };
			l_kurz.SetBounds(8, 54, 304, 16);
			tB_datei_name_kurz = new TextBox { Name = "tB_datei_name_kurz", TabIndex = 3, MaxLength = 12 };
			tB_datei_name_kurz.SetBounds(8, 72, 304, 20);
			tB_datei_name_kurz.TextChanged += tB_datei_name_kurz_TextChanged;
			b_ok = new Button { Name = "b_ok", TabIndex = 4, DialogResult = DialogResult.OK };
			b_ok.SetBounds(148, 104, 80, 23);
			b_abbrechen = new Button { Name = "b_abbrechen", TabIndex = 5, DialogResult = DialogResult.Cancel };
			b_abbrechen.SetBounds(232, 104, 80, 23);

			SuspendLayout();
			ClientSize = new System.Drawing.Size(320, 135);
			Controls.AddRange(new Control[] { l_lang, l_datei_name_lang, l_kurz, tB_datei_name_kurz, b_ok, b_abbrechen });
			AcceptButton = b_ok;
			CancelButton = b_abbrechen;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "My";
			ResumeLayout(false);
		}

		private void tB_datei_name_kurz_TextChanged(object sender, EventArgs e)
		{
			string t = tB_datei_name_kurz.Text;
			int dot = t.IndexOf('.'), ext = t.Length - dot - 1;
			b_ok.Enabled = dot >= 1 && dot <= 8 && dot == t.LastIndexOf('.') && ext >= 1 && ext <= 3;
		}
	}
}
