/*
 * Tests for the window as a whole: labels from the language file, reading the source disc, editing
 * it in place, copying to a target, the update of win.cfg, the help menu and three small dialogs.
 * Each test builds an Umgebung, sets controls by name, clicks buttons and checks controls, files
 * on disk and the shown messages. Where a run must fail, the source folder is moved away for a
 * moment and moved back afterwards; Antworten is used around any step that shows a dialog or
 * message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Creator.Tests
{
	public class FensterTests
	{
		[Fact]
		public void Startet_und_beschriftet_aus_der_Sprachdatei_neu()
		{
			using (var u = new Umgebung())
			{
				// The starting labels are checked against the default language file.
				Assert.Equal("Unattended-CD-Ersteller", u.F.Text);
				Assert.Equal("Quell-CD", u.Feld<TabPage>("tP_quell_cd").Text);
				Assert.Equal("an", u.Feld<MenuItem>("mI_on").Text);
				Assert.Equal("1.0", u.Feld<Label>("l_lang_version").Text);

				// A second language file with a version, credits and three labels, one using the
				// {lang} placeholder.
				File.WriteAllText(Path.Combine(u.Ordner, "lang", "english.lng"),
					"[Info]\r\nversion=2.5\r\ncredits=\"Anna|anna@example.org;Ben\"\r\n\r\n[Form1]\r\nb_quelle=Source...\r\nch_NET_IP=IP\r\ngB_about_lang=File {lang}\r\n");
				// Building the window again makes it find the new file in the language list.
				u.F.Dispose();
				u.Starten();
				var sprache = u.Feld<ComboBox>("cB_sprache");
				sprache.SelectedIndex = sprache.Items.IndexOf("english.lng");
				Assert.Equal("Source...", u.Feld<Button>("b_quelle").Text);
				// A key with the column's name relabels column 3 of the list.
				Assert.Equal("IP", u.Feld<ListView>("lV_NET").Columns[3].Text);
				Assert.Equal("File english.lng", u.Feld<GroupBox>("gB_about_lang").Text);
				// Credits are split at semicolons and joined with commas; the text after a bar is
				// not shown but becomes a mailto link.
				Assert.Equal("Anna, Ben", u.Feld<LinkLabel>("lL_lang_credits").Text);
				Assert.Equal("mailto:anna@example.org", u.Feld<LinkLabel>("lL_lang_credits").Links[0].LinkData);
				// The chosen file is saved in config.cfg.
				Assert.Contains("langFile=english.lng", File.ReadAllText(Path.Combine(u.Ordner, "config.cfg")));
			}
		}

		/// <summary>
		/// Reading a disc fills the system labels and takes the computer name from an existing
		/// winnt.sif.
		/// </summary>
		[Fact]
		public void Liest_die_Quell_CD()
		{
			using (var u = new Umgebung())
			{
				u.Datei("I386/winnt.sif", "[UserData]\r\nComputerName=PC7\r\n");
				u.Lesen();
				Assert.Equal("Windows XP Professional", u.Feld<Label>("l_windows_OS").Text);
				Assert.Equal("Deutsch", u.Feld<Label>("l_windows_language").Text);
				Assert.Equal("1", u.Feld<Label>("l_windows_sp").Text);
				Assert.Equal("07/01/2001,5.1.2600.0", u.Feld<Label>("l_windows_driver").Text);
				Assert.Equal("PC7", u.Feld<TextBox>("tB_comp_name").Text);
				// After reading, the target can be chosen, but the last page stays off until
				// editing starts.
				Assert.True(u.Feld<GroupBox>("gB_ziel").Enabled);
				Assert.False(u.Feld<TabPage>("tP_done").Enabled);
			}
		}

		/// <summary>
		/// Editing in place must fail cleanly without the disc, and the lite list offers its
		/// folders with their sizes and deletes only the ticked ones.
		/// </summary>
		[Fact]
		public void Bearbeitet_die_Quelle_und_entfernt_markierte_Lite_Ordner()
		{
			using (var u = new Umgebung())
			{
				u.Datei("VALUEADD/a.bin", new string('x', 1024 * 1024));
				u.Datei("EIGEN/b.txt", "b");
				u.Datei("I386/LANG/c.txt", "c");
				u.Lesen();
				// With the source gone, editing is expected to stop with one message and leave the
				// last page off.
				Directory.Move(u.Quelle, u.Quelle + "_weg");
				u.Antworten(() => u.Klick("b_quelle_direkt_bearbeiten"));
				Assert.Equal(new[] { ".: SetAttrebutes :." }, u.Meldungen);
				Assert.False(u.Feld<TabPage>("tP_done").Enabled);
				Directory.Move(u.Quelle + "_weg", u.Quelle);
				string os = "[Windows XP Professional]";
				// Ends the folder list with an empty entry, which must not add an extra row.
				u.F.win_cfg.Add(os, "DirToRemove", u.F.win_cfg.Get(os, "DirToRemove") + ";", true);
				u.Bearbeiten();
				Assert.True(u.Feld<TabPage>("tP_done").Enabled);
				// Editing creates the hotfixes folder under the Cpu folder.
				Assert.True(Directory.Exists(Path.Combine(u.Cpu, "hotfixes")));
				var lite = u.Feld<ListView>("lV_done_lite_dir_remove");
				var zeilen = lite.Items.Cast<ListViewItem>().ToDictionary(i => i.Text.Replace('/', '\\'), i => i.SubItems[1].Text);
				Assert.Equal(new[] { "EIGEN", "I386\\LANG", "VALUEADD" }, zeilen.Keys.OrderBy(k => k).ToArray());
				// The 1 MiB file shows as 1.00, formatted for the current culture, so the size is
				// in megabytes.
				Assert.Equal(1.0.ToString("#,##0.00"), zeilen["VALUEADD"]);

				lite.Items.Cast<ListViewItem>().First(i => i.Text == "VALUEADD").Checked = true;
				u.Klick("b_done_lite");
				Assert.False(Directory.Exists(Path.Combine(u.Quelle, "VALUEADD")));
				Assert.True(Directory.Exists(Path.Combine(u.Quelle, "EIGEN")));
				// Deleted folders also leave the list.
				Assert.DoesNotContain("VALUEADD", lite.Items.Cast<ListViewItem>().Select(i => i.Text));
			}
		}

		/// <summary>
		/// Copying the software of every disc to a target, and what happens when a copy fails.
		/// </summary>
		[Fact]
		public void Ziel_holt_die_Software_aller_Disks()
		{
			using (var u = new Umgebung())
			{
				u.Datei("Software/Programm1/x.txt", "x");
				u.Datei("Software/Programm1/A/y.txt", "y");
				u.Datei("Software/Werkzeug/z.txt", "z");
				u.Datei("settings.txt", "[Software.Programm1]\r\nDirectory=Programm1\r\n[Software.Werkzeug]\r\nDirectory=Werkzeug\r\n");
				u.Lesen();
				// As b_ziel_Click sets it for an empty target, whose copy holds no Software folder.
				string ziel = Path.Combine(u.Ordner, "neu");
				u.F.P_software = ziel + "\\Software";
				// Copies each Software folder named in settings.txt, subfolders included.
				u.F.CheckSoft();
				Assert.Equal("x", File.ReadAllText(Path.Combine(ziel, "Software", "Programm1", "x.txt")));
				Assert.Equal("y", File.ReadAllText(Path.Combine(ziel, "Software", "Programm1", "A", "y.txt")));
				Assert.Equal("z", File.ReadAllText(Path.Combine(ziel, "Software", "Werkzeug", "z.txt")));

				// A subfolder that can't be copied (a file holds its name) fails the whole copy.
				Directory.CreateDirectory(Path.Combine(ziel, "Teil"));
				File.WriteAllText(Path.Combine(ziel, "Teil", "A"), "");
				// One Xcopy message, and false as the result.
				u.Antworten(() => Assert.False(new Kopieren(u.F.language).Xcopy(Path.Combine(u.Quelle, "Software", "Programm1"), Path.Combine(ziel, "Teil"))));
				Assert.Equal(new[] { ".: Xcopy :." }, u.Meldungen);

				// The disc is gone while the first target is copied; the next target gets its files.
				string ziel1 = Path.Combine(u.Ordner, "ziel1"), ziel2 = Path.Combine(u.Ordner, "ziel2");
				Directory.CreateDirectory(ziel1);
				Directory.CreateDirectory(ziel2);
				Directory.Move(u.Quelle, u.Quelle + "_weg");
				u.Feld<Label>("l_ziel").Text = ziel1;
				// Without the disc, copying to ziel1 is expected to show two Xcopy messages and
				// leave the last page off.
				u.Antworten(() => u.Klick("b_ziel"), Umgebung.Ok);
				Assert.Equal(new[] { ".: Xcopy :.", ".: Xcopy :." }, u.Meldungen);
				Assert.False(u.Feld<TabPage>("tP_done").Enabled);
				Directory.Move(u.Quelle + "_weg", u.Quelle);
				u.Feld<Label>("l_ziel").Text = ziel2;
				u.Antworten(() => { u.Klick("b_ziel"); u.Klick("b_done"); }, Umgebung.Ok);
				// No new message, since the count stays at the two from ziel1.
				Assert.Equal(2, u.Meldungen.Count);
				Assert.Contains("UnattendedInstall", File.ReadAllText(Path.Combine(ziel2, "I386", "winnt.sif")));
				// The nested file arriving in ziel2 shows that the software was copied there too.
				Assert.Equal("y", File.ReadAllText(Path.Combine(ziel2, "Software", "Programm1", "A", "y.txt")));
			}
		}

		/// <summary>
		/// The update reads the address in config.cfg, replaces win.cfg with what it finds there
		/// and loads it.
		/// </summary>
		[Fact]
		public void Update_holt_win_cfg_von_der_Adresse_aus_config_cfg()
		{
			using (var u = new Umgebung())
			{
				string neu = u.Datei("neu.cfg", "[Windows XP Home Edition]\r\nbootloader=xpboot.img\r\n");
				u.F.config.Add("[main]", "update", new Uri(neu).AbsoluteUri, true);
				u.Klick("b_about_update");
				Assert.Equal(File.ReadAllText(neu), File.ReadAllText(Path.Combine(u.Ordner, "win.cfg")));
				Assert.Equal("xpboot.img", u.F.win_cfg.Get("[Windows XP Home Edition]", "bootloader"));
				// The new file has no Professional section, so its bootloader reads as empty.
				Assert.Equal("", u.F.win_cfg.Get("[Windows XP Professional]", "bootloader"));
			}
		}

		/// <summary>
		/// The help menu: which items are on, and which file the manual item opens.
		/// </summary>
		[Fact]
		public void Hilfe_oeffnet_die_Anleitung()
		{
			using (var u = new Umgebung())
			{
				var hilfe = u.Feld<ContextMenu>("cM_help");
				// OnPopup is protected, so it is called by reflection to make the menu update its
				// items.
				typeof(ContextMenu).GetMethod("OnPopup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(hilfe, new object[] { EventArgs.Empty });
				Assert.True(u.Feld<MenuItem>("mI_html").Enabled);
				Assert.False(u.Feld<MenuItem>("mI_zentenia").Enabled);

				// Mono opens no document through the shell; an executable in the manual's place
				// shows which file the item starts.
				string anleitung = Path.Combine(u.Ordner, "anleitung", "anleitung.htm"), offen = Path.Combine(u.Ordner, "offen.txt");
				// The script writes the path it was started with, $0, to offen.txt.
				File.WriteAllText(anleitung, "#!/bin/sh\necho \"$0\" > " + offen + "\n");
				System.Diagnostics.Process.Start("chmod", "+x " + anleitung).WaitForExit();
				u.Feld<MenuItem>("mI_html").PerformClick();
				// The process runs on its own, so the test waits up to 50 times 100 ms, five
				// seconds, for the file.
				for (int i = 0; i < 50 && !File.Exists(offen); i++) System.Threading.Thread.Sleep(100);
				Assert.Equal(anleitung, File.ReadAllText(offen).Trim());
			}
		}

		/// <summary>
		/// Three dialogs that enable b_ok only for valid input.
		/// </summary>
		[Fact]
		public void Dialoge_pruefen_ihre_Eingaben()
		{
			using (var u = new Umgebung())
			{
				var my = new My(u.F.language);
				// Of the four names, only the first is expected to enable b_ok.
				foreach (var n in new[] { Tuple.Create("KB123456.EXE", true), Tuple.Create("setup", false), Tuple.Create("WindowsXP-KB1.exe", false), Tuple.Create("a.b.exe", false) })
				{
					my.tB_datei_name_kurz.Text = n.Item1;
					Assert.Equal(n.Item2, Umgebung.Feld<Button>(my, "b_ok").Enabled);
				}

				// The empty entry between the two semicolons gives no item, so three groups are
				// listed.
				var lg = new localgroup(u.F.language, "Administratoren;;Benutzer;Gäste", new System.Drawing.Point(5, 5));
				var liste = Umgebung.Feld<CheckedListBox>(lg, "cLB_localgroup");
				Assert.Equal(3, liste.Items.Count);
				liste.SetItemChecked(0, true);
				liste.SetItemChecked(2, true);
				Umgebung.Klick(Umgebung.Feld<Button>(lg, "b_ok"));
				// The checked items 0 and 2 come back joined by a semicolon.
				Assert.Equal("Administratoren;Gäste", lg.groups);

				var w = new wincfg(u.F.language, "Windows XP Professional, Deutsch");
				Assert.Equal("Windows XP Professional, Deutsch", w.Text);
				w.tB_label.Text = "WXPPRO_DE";
				Assert.False(Umgebung.Feld<Button>(w, "b_ok").Enabled);
				w.lB_localgroup.Items.Add("Benutzer");
				// Adding to the list raises no TextChanged, so the handler is called by hand to
				// check b_ok again.
				w.tB_label_TextChanged(null, null);
				Assert.True(Umgebung.Feld<Button>(w, "b_ok").Enabled);
			}
		}
	}
}
