/*
 * Moves the unattended-setup settings between the form's controls and the stores winsif,
 * cd_settings and svcpack_inf, and turns those stores into files and scripts on the new disc.
 * ReadForm copies controls into the stores and FillForm reverses it, so each key one writes the
 * other reads back in the same format. WriteFiles writes only what the stores hold and builds its
 * scripts from cd_settings, so it must follow ReadForm; the hotfix and software buttons call the
 * two in that order after changing the disc. hotfixes_changed decides whether svcpack.inf and
 * dosnet.inf are touched, and b_iso_image_Click spreads software folders over mkisofs images.
 */
namespace Creator
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;

	public partial class Form1 : System.Windows.Forms.Form
	{
		#region Dateien

		/// <summary>
		/// Sets a key, or deletes it when the value is empty.
		/// </summary>
		private void Setze(WinNT_sif w, string reg, string name, string wert, bool quotas)
		{
			// Clearing a field in the form thus removes its key instead of writing an empty value;
			// ReadForm relies on this for every optional setting.
			if (wert.Length != 0) w.Add(reg, name, false, wert, quotas, true);
			else w.Delete(reg, name);
		}

		/// <summary>
		/// Copies every key of section von_reg in von to section nach_reg in nach, values quoted.
		/// </summary>
		private void Kopiere(WinNT_sif von, string von_reg, WinNT_sif nach, string nach_reg)
		{
			foreach (string n in von.Get(von_reg).Split(';'))
			{
				// Get(von_reg) yields the section's key names joined by ';'; empty pieces, as from
				// an empty section, are skipped.
				if (n.Length != 0) nach.Add(nach_reg, n, false, von.Get(von_reg, n), true, true);
			}
		}

		/// <summary>
		/// Reads the form into the stores winsif, cd_settings and svcpack_inf.
		/// </summary>
		public bool ReadForm()
		{
			string s, x, y, on, off, a, p;
			int i;
			bool d, k;
			// The five product-key boxes in order; ReadForm joins their texts with '-' and
			// FillForm splits on '-' back into the same boxes.
			TextBox[] key = { tB_product_key_1, tB_product_key_2, tB_product_key_3, tB_product_key_4, tB_product_key_5 };

			// Any exception shows its text and returns false; keys already added to the stores
			// before the failure stay in them.
			try
			{
				// winnt.sif starts from its file, so keys the form doesn't hold stay.
				winsif.read_file(true);
				// OemPreinstall=Yes makes Windows Setup copy the $OEM$ tree, which holds the
				// driver folders and the cmdlines.txt that WriteFiles writes.
				winsif.Add("[Unattended]", "OemPreinstall", "Yes", true);
				// Setup started from the CD takes winnt.sif as its answer file only with these.
				winsif.Add("[Data]", "MsDosInitiated", false, "0", true, true);
				winsif.Add("[Data]", "UnattendedInstall", false, "Yes", true, true);
				// TargetPath is written only for a custom Windows folder; with the default Setze
				// gets "" and deletes the key.
				Setze(winsif, "[Unattended]", "TargetPath", rB_win_dir_custom.Checked ? tB_win_ordner.Text : "", true);
				// The driver folders are given relative to $OEM$\$1, e.g. "Drivers\name".
				s = "";
				if (Directory.Exists(P_treiber))
				{
					// Appending "" turns a null result into an empty string, which splits into one
					// empty piece and adds nothing.
					foreach (string t in (get_directories_with_inf(P_treiber) + "").Split(';'))
					{
						// Cutting P_oem.Length + 4 characters drops P_oem and the four characters
						// "\$1\", e.g. P_oem + "\$1\Drivers\net" becomes "Drivers\net"; every
						// folder found must lie under P_oem\$1.
						if (t.Length != 0) s = s + t.Substring(P_oem.Length + 4).Replace(Path.DirectorySeparatorChar, '\\') + ";";
					}
				}
				// TrimEnd drops the final ';'; with no driver folder s stays empty and the key is
				// deleted.
				Setze(winsif, "[Unattended]", "OemPnPDriversPath", s.TrimEnd(';'), true);

				// Without a password the literal * is written with the fifth argument false;
				// FillForm reads * or an empty value back as no password.
				winsif.Add("[GuiUnattended]", "AdminPassword", false, rB_admin_pass.Checked ? tB_admin_pass.Text : "*", rB_admin_pass.Checked, true);
				Setze(winsif, "[GuiUnattended]", "ProfilesDir", rB_user_ordner_def.Checked ? "" : tB_user_ordner.Text, true);
				Setze(winsif, "[GuiUnattended]", "AutoLogon", chck_kein_autologin.Checked ? "" : "Yes", false);

				s = string.Join("-", Array.ConvertAll(key, t => t.Text));
				// Five empty boxes join to "----", which counts as no key and deletes ProductKey;
				// any other text is written as is.
				Setze(winsif, "[UserData]", "ProductKey", s == "----" ? "" : s, true);
				Setze(winsif, "[UserData]", "ComputerName", tB_comp_name.Text, false);

				// Index 4 of the size and rate lists stands for an own value.
				x = "";
				y = "";
				// Preset texts must have the form "X x Y": "1024 x 768" splits on 'x' into "1024"
				// and "768", the form FillForm searches for; with no selection (-1) both keys are
				// deleted.
				if (cB_monitor_size.SelectedIndex == 4)
				{
					x = tB_monitor_size_x.Text;
					y = tB_monitor_size_y.Text;
				}
				else if (cB_monitor_size.SelectedIndex != -1)
				{
					x = cB_monitor_size.Text.Split('x')[0].Trim();
					y = cB_monitor_size.Text.Split('x')[1].Trim();
				}
				Setze(winsif, "[Display]", "Xresolution", x, false);
				Setze(winsif, "[Display]", "YResolution", y, false);
				// Same rule as the size: index 4 takes the own value, -1 deletes the key, any
				// other index writes the list text unchanged.
				s = cB_monitor_rate.SelectedIndex == 4 ? tB_monitor_rate.Text : cB_monitor_rate.SelectedIndex == -1 ? "" : cB_monitor_rate.Text;
				Setze(winsif, "[Display]", "Vrefresh", s, false);
				Setze(winsif, "[Display]", "BitsPerPel", cB_monitor_farben.SelectedIndex == -1 ? "" : cB_monitor_farben.Text, false);

				d = rB_domain.Checked;
				// FillForm sets the account box back from DomainAdmin being non-empty.
				k = d && chckB_comp_account.Checked;
				// The unchosen one of workgroup and domain gets "" and is deleted, so at most one
				// of JoinWorkgroup and JoinDomain remains.
				Setze(winsif, "[Identification]", "JoinWorkgroup", d ? "" : tB_arbeitsgruppe.Text, true);
				Setze(winsif, "[Identification]", "JoinDomain", d ? tB_domain.Text : "", true);
				Setze(winsif, "[Identification]", "DomainAdmin", k ? tB_domain_admin.Text : "", true);
				Setze(winsif, "[Identification]", "DomainAdminPassword", k ? tB_domain_pass.Text : "", true);

				// Column 2 holds the state; the default text writes nothing.
				on = GetLocalisedString(language, "win_components_on");
				off = GetLocalisedString(language, "win_components_off");
				foreach (ListViewItem item in lV_components.Items)
				{
					s = item.SubItems[2].Text;
					// State texts are compared ignoring case with the localized on and off texts;
					// any other text, such as the default entry, deletes the key.
					Setze(winsif, "[Components]", item.Text, string.Compare(s, on, true) == 0 ? "On" : string.Compare(s, off, true) == 0 ? "Off" : "", false);
				}

				// Network: lV_NET's columns are adapter, connection, DHCP, IP, mask, gateway, DNS, WINS, NetBIOS.
				RemoveAdaptersFromWinntSif();
				RemoveProtocolsFromWinntSif();
				s = "";
				// Adapters are numbered from 1 in list order: two rows give Adapter1 and Adapter2,
				// sections [params.Adapter1] and [params.MS_TCPIP.Adapter1] and so on, and s ends
				// as "params.MS_TCPIP.Adapter1,params.MS_TCPIP.Adapter2".
				for (i = 1; i <= lV_NET.Items.Count; i++)
				{
					ListViewItem.ListViewSubItemCollection c = lV_NET.Items[i - 1].SubItems;
					a = "Adapter" + i.ToString();
					p = "params.MS_TCPIP." + a;
					winsif.Add("[NetAdapters]", a, "params." + a, true);
					// "*" becomes INFID, text starting with 0x becomes NetCardAddress, anything
					// else PnPID; FillForm reads them back in that order.
					if (c[0].Text == "*") winsif.Add("[params." + a + "]", "INFID", "*", true);
					else if (c[0].Text.StartsWith("0x")) winsif.Add("[params." + a + "]", "NetCardAddress", c[0].Text, true);
					else winsif.Add("[params." + a + "]", "PnPID", false, c[0].Text, true, true);
					Setze(winsif, "[params." + a + "]", "ConnectionName", c[1].Text, true);
					// AdapterSections is comma-separated; FillForm splits it on ','.
					s = s + (s.Length != 0 ? "," : "") + p;
					// SpecificTo ties the TCP/IP section to its adapter; FillForm pairs them again
					// by it.
					winsif.Add("[" + p + "]", "SpecificTo", a, true);
					// Only the exact text YES enables DHCP; FillForm writes NO only for an
					// explicit No, else YES.
					winsif.Add("[" + p + "]", "DHCP", c[2].Text == "YES" ? "Yes" : "No", true);
					Setze(winsif, "[" + p + "]", "IPAddress", c[3].Text, false);
					Setze(winsif, "[" + p + "]", "SubnetMask", c[4].Text, false);
					Setze(winsif, "[" + p + "]", "DefaultGateway", c[5].Text, false);
					Setze(winsif, "[" + p + "]", "DNSServerSearchOrder", c[6].Text, false);
					Setze(winsif, "[" + p + "]", "WinsServerList", c[7].Text, false);
					// -1 means no NetBIOS setting and deletes the key; FillForm puts -1 back when
					// the key is empty.
					Setze(winsif, "[" + p + "]", "NetBIOSOptions", c[8].Text == "-1" ? "" : c[8].Text, false);
				}
				if (s.Length != 0)
				{
					winsif.Add("[NetProtocols]", "MS_TCPIP", "params.MS_TCPIP", true);
					winsif.Add("[params.MS_TCPIP]", "AdapterSections", s, true);
				}

				// SETTINGS.TXT is built anew from the form.
				cd_settings.clear();
				foreach (ListViewItem item in lV_patch_list.Items)
				{
					cd_settings.Add("[Patch]", item.Text, "", true);
				}
				foreach (object o in lB_hotfixes.Items)
				{
					s = o.ToString() + " ";
					// The appended space guarantees IndexOf finds one: "Q1.exe /Q /N /Z" gives key
					// "Q1.exe" and the switches as value, while "Q2.cab" becomes "Q2.cab " with
					// key "Q2.cab" and value "".
					i = s.IndexOf(" ");
					cd_settings.Add("[Hotfixes]", s.Substring(0, i), s.Substring(i + 1), true);
				}
				foreach (ListViewItem item in lV_user.Items)
				{
					// The user store keeps each user under its plain name; SETTINGS.TXT gets it as
					// [User.name], which WriteFiles and FillForm strip again.
					Kopiere(user, item.Text, cd_settings, "[User." + item.Text + "]");
				}
				// WriteFiles writes autologin.reg only when this key has a value.
				if (!chck_kein_autologin.Checked && cB_autologin.SelectedIndex != -1)
				{
					cd_settings.Add("[Autologin]", "User", cB_autologin.Text, true);
				}
				foreach (object o in lB_soft.Items)
				{
					Kopiere(software, o.ToString(), cd_settings, "[Software." + o.ToString() + "]");
				}

				if (hotfixes_changed)
				{
					svcpack_inf.Add("[Version]", "Signature", false, "$Windows NT$", true, true);
					// The P_new_cd prefix is cut off, leading '\' included, so P_hotfixes must lie
					// inside P_new_cd.
					svcpack_inf.Add("[SetupData]", "CatalogSubDir", false, P_hotfixes.Substring(P_new_cd.Length).Replace(Path.DirectorySeparatorChar, '\\'), true, true);
					svcpack_inf.Delete("[SetupHotfixesToRun]");
					svcpack_inf.Add("[SetupHotfixesToRun]");
					foreach (object o in lB_hotfixes.Items)
					{
						// Each key is the full list text, switches included, with an empty value.
						svcpack_inf.Add("[SetupHotfixesToRun]", o.ToString(), "", false);
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString(), ".: ReadForm :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the stores to winnt.sif, SETTINGS.TXT, svcpack.inf and dosnet.inf, and the
		/// scripts konten.cmd, autologin.reg and RunOnceEx.cmd in $OEM$\$$\system32.
		/// </summary>
		public void WriteFiles()
		{
			// Declared outside the try so the catch can close a half-written file.
			StreamWriter w = null;
			string s, n, d;
			int i, j, steps;
			bool batch = rB_done_soft_batch.Checked;

			try
			{
				winsif.write_file();
				cd_settings.write_file();
				if (hotfixes_changed)
				{
					svcpack_inf.write_file(P_svcpack_inf);
					dosnet_inf.clear();
					// dosnet.inf is read afresh, extended, written back and cleared, so the store
					// holds nothing between calls.
					dosnet_inf.read_file(P_dosnet_inf, false);
					// The entry is the last path part of P_hotfixes, e.g. "hf" from "...\I386\hf".
					dosnet_inf.Add("[OptionalSrcDirs]", P_hotfixes.Substring(P_hotfixes.LastIndexOf("\\") + 1), "", true);
					dosnet_inf.write_file(P_dosnet_inf);
					dosnet_inf.clear();
				}
				// $OEM$\$$ is copied into the Windows folder, so these scripts land in system32,
				// where cmdlines.txt and its regedit line find them; StreamWriter needs the folder
				// to exist.
				Directory.CreateDirectory(P_oem + "\\$$\\system32");

				// konten.cmd: every user with its local groups.
				w = new StreamWriter(P_konten_cmd, false, Encoding.Default);
				w.WriteLine("@echo off");
				foreach (string reg in cd_settings.Get().Split(';'))
				{
					if (!reg.StartsWith("[User.")) continue;
					// Cuts "[User." and "]": "[User.test]" (length 11) gives Substring(6, 4) =
					// "test".
					n = reg.Substring(6, reg.Length - 7);
					w.WriteLine("net user \"{0}\" \"{1}\" /add", n, cd_settings.Get(reg, "pass"));
					// localgroup holds group names joined by ';'; each adds the user to one group.
					foreach (string g in cd_settings.Get(reg, "localgroup").Split(';'))
					{
						if (g.Length != 0) w.WriteLine("net localgroup \"{0}\" \"{1}\" /add", g, n);
					}
				}
				w.Close();

				// autologin.reg: only while a user logs on by itself.
				n = cd_settings.Get("[Autologin]", "User");
				// A stale autologin.reg is removed first, and cmdlines.txt adds its regedit line
				// only if the file exists.
				if (File.Exists(P_autologin_reg)) File.Delete(P_autologin_reg);
				if (n.Length != 0)
				{
					w = new StreamWriter(P_autologin_reg, false, Encoding.Default);
					w.WriteLine("REGEDIT4");
					w.WriteLine();
					w.WriteLine("[HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon]");
					w.WriteLine("\"DefaultUserName\"=\"{0}\"", n);
					w.WriteLine("\"DefaultPassword\"=\"{0}\"", cd_settings.Get("[User." + n + "]", "pass"));
					w.WriteLine("\"AutoAdminLogon\"=\"1\"");
					w.Close();
				}

				// RunOnceEx.cmd: each software's steps in lB_soft's order, run from its folder on
				// the disc; as a batch the steps run at once, else RunOnceEx runs them at logon.
				w = new StreamWriter(P_RunOnceEx_cmd, false, Encoding.Default);
				w.WriteLine("@echo off");
				// SET runs for every drive holding settings.txt, so the last such letter wins;
				// %CDROM% expands when the script runs on the target.
				w.WriteLine("FOR %%i IN (C D E F G H I J K L M N O P Q R S T U V W X Y Z) DO IF EXIST %%i:\\settings.txt SET CDROM=%%i:");
				s = "HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnceEx";
				if (!batch) w.WriteLine("REG ADD {0} /V TITLE /D \"Software\" /f", s);
				i = 0;
				foreach (string reg in cd_settings.Get().Split(';'))
				{
					if (!reg.StartsWith("[Software.")) continue;
					// i numbers software sections from 1 and {1:000} pads it, e.g. 7 becomes
					// subkey 007, so RunOnceEx runs them in that order.
					i++;
					d = cd_settings.Get(reg, "Directory");
					// Missing Steps means no step lines; a non-numeric value makes int.Parse throw
					// into the catch.
					steps = cd_settings.Get(reg, "Steps").Length != 0 ? int.Parse(cd_settings.Get(reg, "Steps")) : 0;
					// Batch mode changes into the folder and writes each step as is; otherwise the
					// subkey's default value is the name, "[Software.Zip]" giving "Zip", and step
					// j becomes value j with its full path under %CDROM%\Software\Directory.
					if (batch) w.WriteLine("cd /d \"%CDROM%\\Software\\{0}\"", d);
					else w.WriteLine("REG ADD {0}\\{1:000} /VE /D \"{2}\" /f", s, i, reg.Substring(10, reg.Length - 11));
					for (j = 1; j <= steps; j++)
					{
						n = cd_settings.Get(reg, "Step_" + j.ToString());
						if (batch) w.WriteLine(n);
						else w.WriteLine("REG ADD {0}\\{1:000} /V {2} /D \"%CDROM%\\Software\\{3}\\{4}\" /f", s, i, j, d, n);
					}
				}
				w.Close();

				// cmdlines.txt: setup runs these commands at the end of its GUI part.
				w = new StreamWriter(P_oem + "\\cmdlines.txt", false, Encoding.Default);
				w.WriteLine("[COMMANDS]");
				w.WriteLine("\"konten.cmd\"");
				if (File.Exists(P_autologin_reg)) w.WriteLine("\"cmd /c regedit /s %SystemRoot%\\system32\\autologin.reg\"");
				w.WriteLine("\"RunOnceEx.cmd\"");
				w.Close();
			}
			catch (Exception e)
			{
				// Closes whichever writer was open; files already written stay.
				if (w != null) w.Close();
				MessageBox.Show(e.ToString(), ".: WriteFiles :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Fills the form from winsif, cd_settings, svcpack_inf and txtsetup_sif as
		/// ReadWindowsInfo(CPU) has read them; the reverse of ReadForm.
		/// </summary>
		public void FillForm()
		{
			string s, y, n;
			int i;
			string[] sa;
			ListViewItem item;
			TextBox[] key = { tB_product_key_1, tB_product_key_2, tB_product_key_3, tB_product_key_4, tB_product_key_5 };

			sa = winsif.Get("[UserData]", "ProductKey").Split('-');
			// Missing parts become empty boxes; an empty ProductKey splits into one "" and clears
			// all five.
			for (i = 0; i < 5; i++) key[i].Text = i < sa.Length ? sa[i] : "";
			tB_comp_name.Text = winsif.Get("[UserData]", "ComputerName");

			s = winsif.Get("[Display]", "Xresolution");
			y = winsif.Get("[Display]", "YResolution");
			// A known "X x Y" pair selects its preset and clears the own boxes; an unknown pair
			// selects index 4 with the values in the own boxes; no Xresolution selects nothing.
			i = s.Length == 0 ? -1 : cB_monitor_size.FindStringExact(s + " x " + y);
			cB_monitor_size.SelectedIndex = s.Length != 0 && i == -1 ? 4 : i;
			tB_monitor_size_x.Text = i == -1 ? s : "";
			tB_monitor_size_y.Text = i == -1 ? y : "";
			s = winsif.Get("[Display]", "Vrefresh");
			i = s.Length == 0 ? -1 : cB_monitor_rate.FindStringExact(s);
			cB_monitor_rate.SelectedIndex = s.Length != 0 && i == -1 ? 4 : i;
			tB_monitor_rate.Text = i == -1 ? s : "";
			s = winsif.Get("[Display]", "BitsPerPel");
			// A value not in the list leaves the box unselected, so the next ReadForm deletes
			// BitsPerPel.
			cB_monitor_farben.SelectedIndex = s.Length == 0 ? -1 : cB_monitor_farben.FindStringExact(s);

			s = winsif.Get("[Identification]", "JoinDomain");
			rB_domain.Checked = s.Length != 0;
			rB_workgroup.Checked = s.Length == 0;
			tB_domain.Text = s;
			tB_arbeitsgruppe.Text = winsif.Get("[Identification]", "JoinWorkgroup");
			tB_domain_admin.Text = winsif.Get("[Identification]", "DomainAdmin");
			tB_domain_pass.Text = winsif.Get("[Identification]", "DomainAdminPassword");
			chckB_comp_account.Checked = tB_domain_admin.Text.Length != 0;

			s = winsif.Get("[Unattended]", "TargetPath");
			rB_win_dir_custom.Checked = s.Length != 0;
			rB_win_dir_def.Checked = s.Length == 0;
			tB_win_ordner.Text = s;

			s = winsif.Get("[GuiUnattended]", "AdminPassword");
			rB_admin_pass.Checked = s.Length != 0 && s != "*";
			rB_admin_pass_kein.Checked = !rB_admin_pass.Checked;
			tB_admin_pass.Text = rB_admin_pass.Checked ? s : "";
			tB_admin_pass_2.Text = tB_admin_pass.Text;
			s = winsif.Get("[GuiUnattended]", "ProfilesDir");
			rB_user_ordner.Checked = s.Length != 0;
			rB_user_ordner_def.Checked = s.Length == 0;
			tB_user_ordner.Text = s;

			// The components that win.cfg lists for this Windows, with their state from winnt.sif.
			lV_components.Items.Clear();
			// The section is named after the Windows version in l_windows_OS; the third column
			// gets the localized on, off or default text ReadForm compares against.
			foreach (string c in win_cfg.Get("[" + l_windows_OS.Text + "]", "Components").Split(';'))
			{
				if (c.Length == 0) continue;
				s = winsif.Get("[Components]", c);
				item = lV_components.Items.Add(c);
				item.SubItems.Add(GetLocalisedString(language, "comp_" + c));
				item.SubItems.Add(GetLocalisedString(language, string.Compare(s, "On", true) == 0 ? "win_components_on" : string.Compare(s, "Off", true) == 0 ? "win_components_off" : "win_components_default"));
			}

			// Network adapters, each with the TCP/IP section that is SpecificTo it.
			lV_NET.Items.Clear();
			foreach (string a in winsif.Get("[NetAdapters]").Split(';'))
			{
				if (a.Length == 0) continue;
				n = "[" + winsif.Get("[NetAdapters]", a) + "]";
				s = winsif.Get(n, "INFID");
				// The card id is the first non-empty of INFID, NetCardAddress and PnPID.
				if (s.Length == 0) s = winsif.Get(n, "NetCardAddress");
				if (s.Length == 0) s = winsif.Get(n, "PnPID");
				item = lV_NET.Items.Add(s);
				item.SubItems.Add(winsif.Get(n, "ConnectionName"));
				n = "";
				foreach (string p in winsif.Get("[params.MS_TCPIP]", "AdapterSections").Split(','))
				{
					// With several sections SpecificTo the same adapter, the last one wins.
					if (p.Length != 0 && string.Compare(winsif.Get("[" + p + "]", "SpecificTo"), a, true) == 0) n = "[" + p + "]";
				}
				item.SubItems.Add(string.Compare(winsif.Get(n, "DHCP"), "No", true) == 0 ? "NO" : "YES");
				// Columns follow ReadForm's order: DHCP, IP, mask, gateway, DNS, WINS, then
				// NetBIOS.
				foreach (string k in new string[] { "IPAddress", "SubnetMask", "DefaultGateway", "DNSServerSearchOrder", "WinsServerList" })
				{
					item.SubItems.Add(winsif.Get(n, k));
				}
				s = winsif.Get(n, "NetBIOSOptions");
				item.SubItems.Add(s.Length != 0 ? s : "-1");
			}

			// Mass-storage drivers are the [SCSI] entries that have their folder under Drivers.
			lB_treiber_hdd.Items.Clear();
			foreach (string t in txtsetup_sif.Get("[SCSI]").Split(';'))
			{
				// Only [SCSI] entries with a folder under the source's $OEM$\$1\Drivers count as
				// added mass-storage drivers.
				if (t.Length != 0 && Directory.Exists(l_quelle.Text + "\\$OEM$\\$1\\Drivers\\" + t)) lB_treiber_hdd.Items.Add(t);
			}
			lB_treiber.Items.Clear();
			foreach (string t in winsif.Get("[Unattended]", "OemPnPDriversPath").Split(';'))
			{
				sa = t.Split('\\');
				// Entries look like "Drivers\name" and sa[1] is the folder name; entries without
				// '\', duplicates and mass-storage drivers are skipped.
				if (sa.Length > 1 && !lB_treiber.Items.Contains(sa[1]) && !lB_treiber_hdd.Items.Contains(sa[1])) lB_treiber.Items.Add(sa[1]);
			}

			lB_hotfixes.Items.Clear();
			foreach (string h in svcpack_inf.Get("[SetupHotfixesToRun]").Split(';'))
			{
				if (h.Length != 0) lB_hotfixes.Items.Add(h);
			}

			// Patches: a waiting .patch file means the original is active.
			lV_patch_list.Items.Clear();
			foreach (string f in cd_settings.Get("[Patch]").Split(';'))
			{
				if (f.Length == 0) continue;
				item = lV_patch_list.Items.Add(f);
				item.SubItems.Add(GetLocalisedString(language, File.Exists(l_quelle.Text + "\\" + f + ".patch") ? "win_file_original" : "win_file_moded"));
			}

			// Users and software, in the order SETTINGS.TXT holds them.
			user.clear();
			software.clear();
			lV_user.Items.Clear();
			cB_autologin.Items.Clear();
			lB_soft.Items.Clear();
			foreach (string reg in cd_settings.Get().Split(';'))
			{
				if (reg.StartsWith("[User."))
				{
					n = reg.Substring(6, reg.Length - 7);
					// Reverse of ReadForm: [User.name] goes back into the user store under the
					// plain name.
					Kopiere(cd_settings, reg, user, n);
					lV_user.Items.Add(n).SubItems.Add(user.Get(n, "localgroup"));
					cB_autologin.Items.Add(n);
				}
				else if (reg.StartsWith("[Software."))
				{
					n = reg.Substring(10, reg.Length - 11);
					Kopiere(cd_settings, reg, software, n);
					lB_soft.Items.Add(n);
				}
			}
			lV_user.Enabled = lV_user.Items.Count != 0;
			chck_kein_autologin.Enabled = lV_user.Enabled;
			cB_autologin.SelectedIndex = cB_autologin.Items.IndexOf(cd_settings.Get("[Autologin]", "User"));
			// A stored autologin name missing from the list selects nothing and checks the
			// no-autologin box.
			chck_kein_autologin.Checked = cB_autologin.SelectedIndex == -1;
		}

		#endregion Dateien

		#region Knoepfe

		private void b_about_update_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Downloaded beside win.cfg first: a failed download leaves win.cfg as it was.
				string neu = win_cfg.Path_to_WinNT_sif + ".neu";
				new System.Net.WebClient().DownloadFile(config.Get("[main]", "update"), neu);
				// win.cfg is overwritten only after the download finished, then reloaded.
				File.Copy(neu, win_cfg.Path_to_WinNT_sif, true);
				File.Delete(neu);
				win_cfg.read_file(true);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), ".: b_about_update_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void b_hotfix_integrieren_Click(object sender, System.EventArgs e)
		{
			string s;

			try
			{
				File.Copy(l_hotfix.Text, P_hotfixes + "\\" + l_hotfix_name.Text, true);
				// An .exe hotfix runs quiet, without backup and without restart.
				s = l_hotfix_name.Text.ToLower().EndsWith(".exe") ? "/Q /N /Z" : "";
				// Trim drops the trailing space when there are no switches.
				lB_hotfixes.Items.Add((l_hotfix_name.Text + " " + s).Trim());
				// Makes ReadForm and WriteFiles rebuild svcpack.inf and dosnet.inf; ReadForm runs
				// first so the stores hold the new list.
				hotfixes_changed = true;
				b_hotfix_integrieren.Enabled = false;
				calculate_custom_size();
				ReadForm();
				WriteFiles();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), ".: b_hotfix_integrieren_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void b_patch_run_Click(object sender, System.EventArgs e)
		{
			string s = l_patch_org_file.Text;

			try
			{
				// The original waits as .org beside the file, the patch takes its name.
				File.Move(s, s + ".org");
				File.Copy(l_patch_patch_file.Text, s);
				// Stored relative to P_new_cd without its leading separator, e.g. P_new_cd +
				// "\I386\x.dll" becomes "I386\x.dll".
				lV_patch_list.Items.Add(s.Replace(P_new_cd, "").Substring(1)).SubItems.Add(GetLocalisedString(language, "win_file_moded"));
				l_patch_org_file.Text = "";
				l_patch_patch_file.Text = "";
				b_done_Click(b_done, null);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), ".: b_patch_run_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void b_soft_remove_Click(object sender, System.EventArgs e)
		{
			int i = lB_soft.SelectedIndex;
			string s = lB_soft.Items[i].ToString();

			try
			{
				// Folder, store entry and list item go, then the files are rewritten so
				// RunOnceEx.cmd no longer names the software.
				if (Directory.Exists(P_software + "\\" + s)) Directory.Delete(P_software + "\\" + s, true);
				software.Delete(s);
				lB_soft.Items.RemoveAt(i);
				calculate_custom_size();
				ReadForm();
				WriteFiles();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), ".: b_soft_remove_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Makes the disc image with mkisofs beside the target folder: one image, or one per disc
		/// of the chosen size. The first image holds the disc without the Software folders that
		/// don't fit; each further one the next Software\name folders in lB_soft's order.
		/// </summary>
		private void b_iso_image_Click(object sender, System.EventArgs e)
		{
			Process p = new Process();
			string label, iso, args, ausser = "";
			string[] ordner = new string[lB_soft.Items.Count];
			// With no per-disc size groesse stays long.MaxValue, so everything goes on one image.
			long groesse = long.MaxValue, frei;
			int i, n = lB_soft.Items.Count, disk = 0;
			long[] platz = new long[n];
			int[] auf = new int[n];

			try
			{
				Enabled = false;
				if (rB_done_pro_disk.Checked)
				{
					// Index 3 takes tB_done_split, else the digits of the list text; the megabytes
					// become bytes, e.g. 700 gives 734003200.
					groesse = long.Parse(cB_pro_disk.SelectedIndex == 3 ? tB_done_split.Text : CheckFor(cB_pro_disk.Text, "1234567890")) * 1024 * 1024;
				}
				// Adding each folder back leaves frei as the first disc's room beside everything
				// except the Software folders, which cd_size is taken to count.
				frei = groesse - cd_size;
				for (i = 0; i < n; i++)
				{
					ordner[i] = P_software + "\\" + lB_soft.Items[i].ToString();
					platz[i] = Directory.Exists(ordner[i]) ? calculate_size(new DirectoryInfo(ordner[i])) : 0;
					frei += platz[i];
				}
				for (i = 0; i < n; i++)
				{
					// A folder that doesn't fit starts the next disc, unless that disc is still empty.
					if (platz[i] > frei && (disk == 0 || frei < groesse))
					{
						// Example: groesse 700 MB, cd_size 900 MB with folders A 300 and B 100
						// gives frei 200; A opens disc 1 with 700 left 400, B fits, so both go on
						// disc 1 and the first image holds 500 MB.
						disk++;
						frei = groesse;
					}
					frei -= platz[i];
					auf[i] = disk;
					// Folders on later discs are kept off the first image with mkisofs -x.
					if (disk != 0) ausser += " -x \"" + Path.GetFullPath(ordner[i]) + "\"";
				}
				label = win_cfg.Get("[" + l_windows_OS.Text + "]", "cdLabel." + l_windows_language.Text);
				p.StartInfo.FileName = "mkisofs";
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.CreateNoWindow = true;
				for (int k = 0; k <= disk; k++)
				{
					// Per-disc images are numbered from 1, e.g. P_new_cd + "_2.iso"; a single
					// image is P_new_cd + ".iso".
					iso = rB_done_pro_disk.Checked ? P_new_cd + "_" + (k + 1).ToString() + ".iso" : P_new_cd + ".iso";
					args = string.Format("-l -d -D -N -J -joliet-long -relaxed-filenames -V \"{0}\" -o \"{1}\" -graft-points", label, Path.GetFullPath(iso));
					if (k == 0)
					{
						// Only the first image boots: xpboot.img is grafted to its root as boot
						// image, and P_new_cd is added minus the excluded folders.
						args += string.Format(" -b xpboot.img -no-emul-boot -boot-load-size 4{0} \"xpboot.img={1}\" \"{2}\"", ausser, Path.GetFullPath(P_xpboot_img), Path.GetFullPath(P_new_cd));
					}
					// Later images hold only their own folders, each grafted under Software/ with
					// its list name.
					for (i = 0; i < n && k != 0; i++)
					{
						if (auf[i] == k) args += string.Format(" \"Software/{0}/={1}\"", lB_soft.Items[i].ToString(), Path.GetFullPath(ordner[i]));
					}
					Start_exe(p, args);
					// A failing mkisofs stops the remaining images and shows its arguments and
					// exit code.
					if (p.ExitCode != 0) throw new Exception("mkisofs " + args + ": " + p.ExitCode.ToString());
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), ".: b_iso_image_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Outside the try, so the form is enabled again after success and after an error.
			Enabled = true;
		}

		#endregion Knoepfe
	}
}
