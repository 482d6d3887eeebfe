namespace Creator
{
	using System;
	using System.Windows.Forms;

	public static class Module
	{
		/// <summary>
		/// Ends the program with the given exit code.
		/// </summary>
		public static void exit(int code)
		{
			Environment.Exit(code);
		}

		/// <summary>
		/// Relabels the window w, its controls, their context menus and list columns from the
		/// language file section named after the window; the key is the control's name. Controls
		/// without a text in the file keep theirs.
		/// </summary>
		public static void SetLabel(Control w, WinNT_sif l)
		{
			SetLabel("[" + w.Name + "]", w, l);
		}

		private static void SetLabel(string section, Control c, WinNT_sif l)
		{
			SetText(section, c.Name, l, t => c.Text = t);
			if (c.ContextMenu != null) SetLabel(section, c.ContextMenu.MenuItems, l);
			if (c is ListView) foreach (ColumnHeader h in ((ListView) c).Columns) SetText(section, h.Name, l, t => h.Text = t);
			foreach (Control child in c.Controls) SetLabel(section, child, l);
		}

		private static void SetLabel(string section, Menu.MenuItemCollection items, WinNT_sif l)
		{
			foreach (MenuItem m in items)
			{
				SetText(section, m.Name, l, t => m.Text = t);
				SetLabel(section, m.MenuItems, l);
			}
		}

		private static void SetText(string section, string key, WinNT_sif l, Action<string> set)
		{
			string t = l.Get(section, key);
			if (t.Length != 0) set(t.Replace("\\n", "\n"));
		}
	}
}
