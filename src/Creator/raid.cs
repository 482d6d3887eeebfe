/*
 * A modal dialog for picking one mass-storage driver; SetLabel takes its texts from the language
 * store, and OK stays disabled until the list has a selection.
 */
using System;
using System.Windows.Forms;
using static Creator.Module;

namespace Creator
{
	/// <summary>
	/// Lets the user choose one mass-storage driver. The caller fills lB_treiber.Items before
	/// ShowDialog and reads lB_treiber.SelectedIndex after OK; OK is enabled only while an item
	/// is selected.
	/// </summary>
	public partial class raid : System.Windows.Forms.Form
	{
		private Label l_raid;
		public ListBox lB_treiber;
		private Button b_ok;
		private Button b_abbrechen;

		public raid(WinNT_sif language)
		{
			InitializeComponent();
			SetLabel(this, language);
		}

		private void InitializeComponent()
		{
			l_raid = new Label { Name = "l_raid", TabIndex = 0 };
			l_raid.SetBounds(8, 8, 304, 16);
			lB_treiber = new ListBox { Name = "lB_treiber", TabIndex = 1, IntegralHeight = false };
			lB_treiber.SetBounds(8, 26, 304, 134);
			lB_treiber.SelectedIndexChanged += lB_treiber_SelectedIndexChanged;
			b_ok = new Button { Name = "b_ok", TabIndex = 2, DialogResult = DialogResult.OK, Enabled = false };
			b_ok.SetBounds(148, 168, 80, 23);
			b_abbrechen = new Button { Name = "b_abbrechen", TabIndex = 3, DialogResult = DialogResult.Cancel };
			b_abbrechen.SetBounds(232, 168, 80, 23);

			SuspendLayout();
			ClientSize = new System.Drawing.Size(320, 199);
			Controls.AddRange(new Control[] { l_raid, lB_treiber, b_ok, b_abbrechen });
			AcceptButton = b_ok;
			CancelButton = b_abbrechen;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "raid";
			ResumeLayout(false);
		}

		private void lB_treiber_SelectedIndexChanged(object sender, EventArgs e)
		{
			// -1 means nothing selected, which keeps OK off.
			b_ok.Enabled = lB_treiber.SelectedIndex >= 0;
		}
	}
}
