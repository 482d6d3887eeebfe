/*
 * A modal dialog collecting a CD label and local group names for a Windows version. SetLabel
 * relabels the controls from the language store, and the title is set after it so the language
 * file can't override it. OK is re-checked through tB_label_TextChanged whenever the label or the
 * group list changes, since the add and remove handlers call it themselves.
 */
using System;
using System.Windows.Forms;
using static Creator.Module;

namespace Creator
{
	/// <summary>
	/// Asks for the CD label and the local group names of a Windows version not yet known. The
	/// caller may fill lB_localgroup and then calls tB_label_TextChanged(null, null); after OK it
	/// reads tB_label.Text and lB_localgroup.Items. The user can add and remove group names.
	/// </summary>
	public partial class wincfg : System.Windows.Forms.Form
	{
		private Label l_label;
		public TextBox tB_label;
		private Label l_localgroup;
		public ListBox lB_localgroup;
		private TextBox tB_localgroup;
		private Button b_localgroup_add;
		private Button b_localgroup_remove;
		private Button b_ok;
		private Button b_abbrechen;

		/// <summary>title becomes the window text, e.g. "Windows XP Professional, German".</summary>
		public wincfg(WinNT_sif language, string title)
		{
			InitializeComponent();
			SetLabel(this, language);
			Text = title;
			// Run once here so OK starts disabled while label and list are empty.
			tB_label_TextChanged(null, null);
		}

		private void InitializeComponent()
		{
			l_label = new Label { Name = "l_label", TabIndex = 0 };
			l_label.SetBounds(8, 8, 304, 16);
			tB_label = new TextBox { Name = "tB_label", TabIndex = 1, MaxLength = 32 };
			tB_label.SetBounds(8, 26, 304, 20);
			tB_label.TextChanged += tB_label_TextChanged;
			l_localgroup = new Label { Name = "l_localgroup", TabIndex = 2 };
			l_localgroup.SetBounds(8, 54, 304, 16);
			lB_localgroup = new ListBox { Name = "lB_localgroup", TabIndex = 3, IntegralHeight = false };
			lB_localgroup.SetBounds(8, 72, 212, 108);
			lB_localgroup.SelectedIndexChanged += (s, e) => b_localgroup_remove.Enabled = lB_localgroup.SelectedIndex >= 0;
			b_localgroup_remove = new Button { Name = "b_localgroup_remove", TabIndex = 4, Enabled = false };
			b_localgroup_remove.SetBounds(228, 72, 84, 23);
			b_localgroup_remove.Click += b_localgroup_remove_Click;
			tB_localgroup = new TextBox { Name = "tB_localgroup", TabIndex = 5 };
			tB_localgroup.SetBounds(8, 187, 212, 20);
			tB_localgroup.TextChanged += (s, e) => b_localgroup_add.Enabled = tB_localgroup.Text.Trim().Length != 0;
			b_localgroup_add = new Button { Name = "b_localgroup_add", TabIndex = 6, Enabled = false };
			b_localgroup_add.SetBounds(228, 186, 84, 23);
			b_localgroup_add.Click += b_localgroup_add_Click;
			b_ok = new Button { Name = "b_ok", TabIndex = 7, DialogResult = DialogResult.OK };
			b_ok.SetBounds(148, 222, 80, 23);
			b_abbrechen = new Button { Name = "b_abbrechen", TabIndex = 8, DialogResult = DialogResult.Cancel };
			b_abbrechen.SetBounds(232, 222, 80, 23);

			SuspendLayout();
			ClientSize = new System.Drawing.Size(320, 253);
			Controls.AddRange(new Control[] { l_label, tB_label, l_localgroup, lB_localgroup, b_localgroup_remove,
				tB_localgroup, b_localgroup_add, b_ok, b_abbrechen });
			AcceptButton = b_ok;
			CancelButton = b_abbrechen;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = "wincfg";
			ResumeLayout(false);
		}

		/// <summary>OK needs a label and at least one group.</summary>
		public void tB_label_TextChanged(object sender, System.EventArgs e)
		{
			b_ok.Enabled = tB_label.Text.Length != 0 && lB_localgroup.Items.Count != 0;
		}

		private void b_localgroup_add_Click(object sender, EventArgs e)
		{
			string g = tB_localgroup.Text.Trim();
			if (g.Length == 0) return;
			lB_localgroup.Items.Add(g);
			tB_localgroup.Text = "";
			tB_localgroup.Focus();
			// Adding the first group can enable OK.
			tB_label_TextChanged(null, null);
		}

		private void b_localgroup_remove_Click(object sender, EventArgs e)
		{
			int i = lB_localgroup.SelectedIndex;
			if (i < 0) return;
			lB_localgroup.Items.RemoveAt(i);
			// The selection moves to the item now at the same index, or the new last one: removing
			// index 2 of 3 selects index 1.
			if (lB_localgroup.Items.Count != 0) lB_localgroup.SelectedIndex = Math.Min(i, lB_localgroup.Items.Count - 1);
			b_localgroup_remove.Enabled = lB_localgroup.SelectedIndex >= 0;
			// Removing the last group disables OK.
			tB_label_TextChanged(null, null);
		}
	}
}
