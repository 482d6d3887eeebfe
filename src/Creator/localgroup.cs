using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static Creator.Module;

namespace Creator
{
	/// <summary>
	/// Lets the user pick the local groups for a new user. The window opens at p; after OK,
	/// groups holds the checked names joined with ';', or "" when none is checked.
	/// </summary>
	public partial class localgroup : System.Windows.Forms.Form
	{
		private Label l_localgroup;
		private CheckedListBox cLB_localgroup;
		private Button b_ok;
		private Button b_abbrechen;
		public string groups = "";

		/// <summary>groups lists the names separated by ';', e.g. "Administratoren;Benutzer".</summary>
		public localgroup(WinNT_sif language, string groups, Point p)
		{
			InitializeComponent();
			SetLabel(this, language);
			foreach (string g in (groups ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				cLB_localgroup.Items.Add(g);
			Location = p;
		}

		private void InitializeComponent()
		{
			l_localgroup = new Label { Name = "l_localgroup", TabIndex = 0 };
			l_localgroup.SetBounds(8, 8, 208, 16);
			cLB_localgroup = new CheckedListBox { Name = "cLB_localgroup", TabIndex = 1, CheckOnClick = true, IntegralHeight = false };
			cLB_localgroup.SetBounds(8, 26, 208, 134);
			b_ok = new Button { Name = "b_ok", TabIndex = 2, DialogResult = DialogResult.OK };
			b_ok.SetBounds(52, 168, 80, 23);
			b_ok.Click += b_ok_Click;
			b_abbrechen = new Button { Name = "b_abbrechen", TabIndex = 3, DialogResult = DialogResult.Cancel };
			b_abbrechen.SetBounds(136, 168, 80, 23);

			SuspendLayout();
			ClientSize = new Size(224, 199);
			Controls.AddRange(new Control[] { l_localgroup, cLB_localgroup, b_ok, b_abbrechen });
			AcceptButton = b_ok;
			CancelButton = b_abbrechen;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Name = "localgroup";
			ResumeLayout(false);
		}

		private void b_ok_Click(object sender, EventArgs e)
		{
			groups = string.Join(";", cLB_localgroup.CheckedItems.Cast<object>());
		}
	}
}
