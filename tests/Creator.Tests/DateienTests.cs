/*
 * Tests that fill in the editor's pages, press b_done and check what lands on the disc: winnt.sif,
 * txtsetup.sif, the $OEM$ scripts and the driver and software folders. Each test builds a fresh
 * Umgebung, seeds files with Datei, opens editing with Bearbeiten, sets controls by name through
 * Feld and presses buttons with Klick. After writing, Neu is called and the same controls are
 * checked again, so every page must also read its own output back. Sif files are read either as
 * text through Lies or parsed with WinNT_sif to compare single sections and keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Creator.Tests
{
	/// <summary>Each page's settings, written with b_done and read back from the disc.</summary>
	public class DateienTests
	{
		/// <summary>
		/// Turns a list row into its column texts, first column included, so whole rows can be
		/// compared with Assert.Equal.
		/// </summary>
		private static string[] Zeile(ListViewItem i)
		{
			return i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		/// <summary>
		/// Covers the answer-file page both ways: full settings written, then switched back to
		/// defaults so the entries they produced must disappear.
		/// </summary>
		[Fact]
		public void Antwortdatei_Einstellungen()
		{
			using (var u = new Umgebung())
			{
				// A source disc's winnt.sif, if any, holds no [Data].
				u.Datei("I386/winnt.sif", "");
				// Editing must start after the empty winnt.sif exists, so the page begins without
				// any loaded values.
				u.Bearbeiten();
				// The key is typed in lower case; the written ProductKey is expected in upper case
				// with the five parts joined by dashes.
				string[] key = { "ABCDE", "FGHIJ", "KLMNO", "PQRST", "UVWXY" };
				for (int i = 0; i < 5; i++) u.Feld<TextBox>("tB_product_key_" + (i + 1)).Text = key[i].ToLower();
				// The indexes are paired with the expected lines below: size index 2 gives 1024 by
				// 768, colour index 3 gives 32 bits, and rate index 4 takes its value, 85, from
				// tB_monitor_rate.
				u.Feld<ComboBox>("cB_monitor_size").SelectedIndex = 2;
				u.Feld<ComboBox>("cB_monitor_farben").SelectedIndex = 3;
				u.Feld<ComboBox>("cB_monitor_rate").SelectedIndex = 4;
				u.Feld<TextBox>("tB_monitor_rate").Text = "85";
				// Expected back as PC_EINS: upper case, with the space turned into an underscore.
				u.Feld<TextBox>("tB_comp_name").Text = "pc eins";
				u.Feld<RadioButton>("rB_domain").Checked = true;
				u.Feld<TextBox>("tB_domain").Text = "firma";
				u.Feld<CheckBox>("chckB_comp_account").Checked = true;
				u.Feld<TextBox>("tB_domain_admin").Text = "chef";
				u.Feld<TextBox>("tB_domain_pass").Text = "geheim";
				u.Feld<RadioButton>("rB_win_dir_custom").Checked = true;
				u.Feld<TextBox>("tB_win_ordner").Text = "\\WIN";
				u.Feld<RadioButton>("rB_admin_pass").Checked = true;
				u.Feld<TextBox>("tB_admin_pass").Text = "root pw";
				u.Feld<RadioButton>("rB_user_ordner").Checked = true;
				u.Feld<TextBox>("tB_user_ordner").Text = "D:\\Profile";
				u.Klick("b_done");

				// Line breaks are made CRLF so the multi-line [Data] block below matches on any
				// platform.
				string sif = u.Lies("I386/winnt.sif").Replace(Environment.NewLine, "\r\n");
				// Every expected line is checked on its own, so the order of the other keys in the
				// file doesn't matter.
				foreach (string z in new[] { "[Data]\r\nMsDosInitiated=\"0\"\r\nUnattendedInstall=\"Yes\"", "OemPreinstall=Yes", "TargetPath=\"\\WIN\"", "ProductKey=\"ABCDE-FGHIJ-KLMNO-PQRST-UVWXY\"",
					"ComputerName=PC_EINS", "Xresolution=1024", "YResolution=768", "Vrefresh=85", "BitsPerPel=32", "JoinDomain=\"FIRMA\"",
					"DomainAdmin=\"chef\"", "DomainAdminPassword=\"geheim\"", "AdminPassword=\"root pw\"", "ProfilesDir=\"D:\\Profile\"" })
				{
					Assert.Contains(z, sif);
				}
				// With rB_domain chosen, no workgroup key may be written alongside JoinDomain.
				Assert.DoesNotContain("JoinWorkgroup", sif);
				// Writing the answer file is what enables building the image.
				Assert.True(u.Feld<Button>("b_iso_image").Enabled);

				// Everything below must come from the file just written, so values show up in
				// their written form, such as FIRMA and PC_EINS, not as they were typed.
				u.Neu();
				Assert.Equal("KLMNO", u.Feld<TextBox>("tB_product_key_3").Text);
				Assert.Equal(2, u.Feld<ComboBox>("cB_monitor_size").SelectedIndex);
				Assert.Equal("32", u.Feld<ComboBox>("cB_monitor_farben").Text);
				Assert.Equal(4, u.Feld<ComboBox>("cB_monitor_rate").SelectedIndex);
				Assert.Equal("85", u.Feld<TextBox>("tB_monitor_rate").Text);
				Assert.Equal("PC_EINS", u.Feld<TextBox>("tB_comp_name").Text);
				Assert.True(u.Feld<RadioButton>("rB_domain").Checked);
				Assert.Equal("FIRMA", u.Feld<TextBox>("tB_domain").Text);
				Assert.True(u.Feld<CheckBox>("chckB_comp_account").Checked);
				Assert.Equal("geheim", u.Feld<TextBox>("tB_domain_pass").Text);
				Assert.Equal("\\WIN", u.Feld<TextBox>("tB_win_ordner").Text);
				// The admin password is expected in the second password box after reading back.
				Assert.Equal("root pw", u.Feld<TextBox>("tB_admin_pass_2").Text);
				Assert.Equal("D:\\Profile", u.Feld<TextBox>("tB_user_ordner").Text);

				// Back to the defaults: a workgroup, no admin password, the default folders.
				u.Klick("b_quelle_direkt_bearbeiten");
				// The workgroup name is also written in upper case, as HEIM.
				u.Feld<RadioButton>("rB_workgroup").Checked = true;
				u.Feld<TextBox>("tB_arbeitsgruppe").Text = "heim";
				u.Feld<RadioButton>("rB_admin_pass_kein").Checked = true;
				u.Feld<RadioButton>("rB_win_dir_def").Checked = true;
				u.Feld<RadioButton>("rB_user_ordner_def").Checked = true;
				u.Klick("b_done");
				sif = u.Lies("I386/winnt.sif");
				Assert.Contains("JoinWorkgroup=\"HEIM\"", sif);
				// With no admin password chosen, the value is a bare asterisk, not an empty
				// string.
				Assert.Contains("AdminPassword=*", sif);
				// Each key that only the custom choices produced must be removed, not left over
				// from the first write.
				foreach (string z in new[] { "JoinDomain", "DomainAdmin", "TargetPath", "ProfilesDir" }) Assert.DoesNotContain(z, sif);
			}
		}

		/// <summary>
		/// Network adapters: sections already on the disc are replaced, and the new adapters are
		/// numbered from 1 in list order.
		/// </summary>
		[Fact]
		public void Netzwerkkarten()
		{
			using (var u = new Umgebung())
			{
				// A single existing adapter, Adapter9, with both its params section and its TCP/IP
				// section, which must both be gone after writing.
				u.Datei("I386/winnt.sif", "[NetAdapters]\r\nAdapter9=params.Adapter9\r\n[params.Adapter9]\r\nINFID=*\r\n[NetProtocols]\r\nMS_TCPIP=params.MS_TCPIP\r\n"
					+ "[params.MS_TCPIP]\r\nAdapterSections=params.MS_TCPIP.Adapter9\r\n[params.MS_TCPIP.Adapter9]\r\nSpecificTo=Adapter9\r\n");
				u.Bearbeiten();
				// Reading the disc must list the one existing adapter before the list is emptied.
				Assert.Single(u.Feld<ListView>("lV_NET").Items);
				u.Feld<ListView>("lV_NET").Items.Clear();

				u.Feld<TextBox>("tB_Net_connection").Text = "LAN";
				// Left as is for the first adapter, index 1 is expected back as NetBIOSOptions=1
				// on Adapter1, which also keeps DHCP.
				u.Feld<ComboBox>("cB_NET_BIOS").SelectedIndex = 1;
				u.Klick("b_NET_ADD");
				// The second adapter is tied to a MAC address and given fixed addresses, so it
				// gets DHCP=No and a SpecificTo line.
				u.Feld<RadioButton>("rB_Net_adapter_MAC").Checked = true;
				u.Feld<TextBox>("tB_Net_adapter_MAC").Text = "00:a0:c9:11:22:33";
				u.Feld<RadioButton>("rB_NET_NO_DHCP").Checked = true;
				u.Feld<TextBox>("tB_NET_IP").Text = "192.168.1.5";
				u.Feld<TextBox>("tB_NET_SUBNETZMASK").Text = "255.255.255.0";
				u.Feld<TextBox>("tB_NET_GATEWAY").Text = "192.168.1.1";
				u.Feld<TextBox>("tB_NET_DNS").Text = "192.168.1.2";
				u.Feld<TextBox>("tB_NET_WINS").Text = "192.168.1.3";
				u.Klick("b_NET_ADD");
				// The rows as shown before writing, kept to compare after reading back.
				var vorher = u.Feld<ListView>("lV_NET").Items.Cast<ListViewItem>().Select(Zeile).ToArray();
				// The MAC is shown without colons and with a 0x prefix: 00:a0:c9:11:22:33 becomes
				// 0x00a0c9112233.
				Assert.Equal("0x00a0c9112233", vorher[1][0]);
				u.Klick("b_done");

				var sif = new WinNT_sif(System.Text.Encoding.Default);
				sif.read_file(Path.Combine(u.Cpu, "winnt.sif"), false);
				// As these asserts read it, Get with only a section returns its keys joined by
				// semicolons, and an empty string when the section is gone.
				Assert.Equal("", sif.Get("[params.Adapter9]"));
				Assert.Equal("", sif.Get("[params.MS_TCPIP.Adapter9]"));
				Assert.Equal("Adapter1;Adapter2", sif.Get("[NetAdapters]"));
				Assert.Equal("*", sif.Get("[params.Adapter1]", "INFID"));
				Assert.Equal("LAN", sif.Get("[params.Adapter1]", "ConnectionName"));
				Assert.Equal("0x00a0c9112233", sif.Get("[params.Adapter2]", "NetCardAddress"));
				// Both adapters' TCP/IP sections are listed, comma separated, under the one
				// MS_TCPIP section.
				Assert.Equal("params.MS_TCPIP.Adapter1,params.MS_TCPIP.Adapter2", sif.Get("[params.MS_TCPIP]", "AdapterSections"));
				Assert.Equal("Yes", sif.Get("[params.MS_TCPIP.Adapter1]", "DHCP"));
				Assert.Equal("1", sif.Get("[params.MS_TCPIP.Adapter1]", "NetBIOSOptions"));
				Assert.Equal("No", sif.Get("[params.MS_TCPIP.Adapter2]", "DHCP"));
				Assert.Equal("Adapter2", sif.Get("[params.MS_TCPIP.Adapter2]", "SpecificTo"));
				Assert.Equal("192.168.1.5", sif.Get("[params.MS_TCPIP.Adapter2]", "IPAddress"));
				Assert.Equal("192.168.1.3", sif.Get("[params.MS_TCPIP.Adapter2]", "WinsServerList"));

				u.Neu();
				// The whole list, every column of both rows, must be rebuilt from winnt.sif
				// exactly as it was shown.
				Assert.Equal(vorher, u.Feld<ListView>("lV_NET").Items.Cast<ListViewItem>().Select(Zeile).ToArray());
			}
		}

		/// <summary>
		/// Local users go into konten.cmd, and the autologin user into autologin.reg plus AutoLogon
		/// in winnt.sif; both scripts are run from cmdlines.txt.
		/// </summary>
		[Fact]
		public void Benutzer_und_Autologin()
		{
			using (var u = new Umgebung())
			{
				u.Bearbeiten();
				// Each entry is name, password and local groups; the password is typed twice, and
				// ben's is empty.
				foreach (var b in new[] { new[] { "anna", "pw1", "Administratoren;Benutzer" }, new[] { "ben", "", "Benutzer" } })
				{
					u.Feld<TextBox>("tB_user_name").Text = b[0];
					u.Feld<TextBox>("tB_user_pass").Text = b[1];
					u.Feld<TextBox>("tB_user_pass_2").Text = b[1];
					u.Feld<TextBox>("l_user_localgroup").Text = b[2];
					u.Klick("b_add_user");
				}
				Assert.Equal(2, u.Feld<ListView>("lV_user").Items.Count);
				u.Feld<CheckBox>("chck_kein_autologin").Checked = false;
				// Index 1 is the second user added, ben, as the reg file check shows.
				u.Feld<ComboBox>("cB_autologin").SelectedIndex = 1;
				u.Klick("b_done");

				string konten = File.ReadAllText(Path.Combine(u.Quelle, "$OEM$", "$$", "system32", "konten.cmd"));
				Assert.Contains("net user \"anna\" \"pw1\" /add", konten);
				// A user with two groups gets one net localgroup line per group.
				Assert.Contains("net localgroup \"Administratoren\" \"anna\" /add", konten);
				Assert.Contains("net localgroup \"Benutzer\" \"ben\" /add", konten);
				string reg = File.ReadAllText(Path.Combine(u.Quelle, "$OEM$", "$$", "system32", "autologin.reg"));
				Assert.Contains("\"DefaultUserName\"=\"ben\"", reg);
				Assert.Contains("\"AutoAdminLogon\"=\"1\"", reg);
				Assert.Contains("AutoLogon=Yes", u.Lies("I386/winnt.sif"));
				// The exact file, so the order matters: konten.cmd first, then the registry
				// import, then RunOnceEx.cmd.
				Assert.Equal("[COMMANDS]\r\n\"konten.cmd\"\r\n\"cmd /c regedit /s %SystemRoot%\\system32\\autologin.reg\"\r\n\"RunOnceEx.cmd\"\r\n",
					u.Lies("$OEM$/cmdlines.txt").Replace(Environment.NewLine, "\r\n"));

				u.Neu();
				var lV = u.Feld<ListView>("lV_user");
				Assert.Equal(new[] { "anna", "Administratoren;Benutzer" }, Zeile(lV.Items[0]));
				Assert.Equal("ben", u.Feld<ComboBox>("cB_autologin").Text);
				// The autologin box is read back unticked because autologin.reg names a user.
				Assert.False(u.Feld<CheckBox>("chck_kein_autologin").Checked);

				// Removing the autologin user ends the autologin.
				u.Klick("b_quelle_direkt_bearbeiten");
				// Row 1 is ben, the autologin user.
				u.Waehle("lV_user", 1);
				u.Klick("b_remove_user");
				u.Klick("b_done");
				Assert.False(File.Exists(Path.Combine(u.Quelle, "$OEM$", "$$", "system32", "autologin.reg")));
				Assert.DoesNotContain("ben", File.ReadAllText(Path.Combine(u.Quelle, "$OEM$", "$$", "system32", "konten.cmd")));
				Assert.DoesNotContain("autologin.reg", u.Lies("$OEM$/cmdlines.txt"));
				// Only the autologin line leaves cmdlines.txt; the software script stays.
				Assert.Contains("\"RunOnceEx.cmd\"", u.Lies("$OEM$/cmdlines.txt"));
			}
		}

		/// <summary>
		/// PnP driver folders under $OEM$/$1/Drivers: listed ones give OemPnPDriversPath, removing
		/// deletes the folder, and integrating copies a folder in.
		/// </summary>
		[Fact]
		public void PnP_Treiber()
		{
			using (var u = new Umgebung())
			{
				// nic holds an INF in its own folder and in a subfolder; leer holds none and is
				// never listed.
				u.Datei("$OEM$/$1/Drivers/nic/NIC.INF", "");
				u.Datei("$OEM$/$1/Drivers/nic/sub/b.INF", "");
				u.Datei("$OEM$/$1/Drivers/leer/x.txt", "");
				u.Bearbeiten();
				u.Feld<ListBox>("lB_treiber").Items.Add("nic");
				u.Klick("b_done");
				// Both nic and its subfolder are written, each relative to the $1 folder.
				Assert.Contains("OemPnPDriversPath=\"Drivers\\nic;Drivers\\nic\\sub\"", u.Lies("I386/winnt.sif"));

				u.Neu();
				var lB = u.Feld<ListBox>("lB_treiber");
				// Only nic is read back, so leer, which holds no INF and was never listed, stays
				// out.
				Assert.Equal(new object[] { "nic" }, lB.Items.Cast<object>().ToArray());
				u.Klick("b_quelle_direkt_bearbeiten");
				lB.SelectedIndex = 0;
				u.Klick("b_treiber_entfernen");
				// Removing a driver deletes its folder from the disc and its key from winnt.sif.
				Assert.False(Directory.Exists(Path.Combine(u.Quelle, "$OEM$", "$1", "Drivers", "nic")));
				Assert.DoesNotContain("OemPnPDriversPath", u.Lies("I386/winnt.sif"));

				// A folder beside the disc whose name begins with the disc's is copied, not moved.
				u.F.P_last_drive_dir = Path.Combine(u.Ordner, "cd2", "lan");
				u.Datei("../cd2/lan/LAN.INF", "");
				u.Feld<TextBox>("tB_treiber_name").Text = "lan";
				u.Antworten(() => u.Klick("b_treiber_integrieren"), Umgebung.Ok);
				// The source INF must still be there after integrating.
				Assert.True(File.Exists(Path.Combine(u.F.P_last_drive_dir, "LAN.INF")));
				Assert.True(File.Exists(Path.Combine(u.Quelle, "$OEM$", "$1", "Drivers", "lan", "LAN.INF")));
				Assert.Contains("OemPnPDriversPath=\"Drivers\\lan\"", u.Lies("I386/winnt.sif"));
			}
		}

		/// <summary>
		/// Software installs with several steps each, written as RunOnceEx registry lines or, in
		/// batch mode, as plain commands.
		/// </summary>
		[Fact]
		public void Software_mit_Schritten()
		{
			using (var u = new Umgebung())
			{
				u.Bearbeiten();
				var lB = u.Feld<ListBox>("lB_soft");
				foreach (string s in new[] { "Office", "Tools" })
				{
					// As b_soft_add_Click does after its folder dialog.
					u.Datei("Software/" + s + "/setup.exe", s);
					// Registers the program's folder in the software settings, so writing can find
					// the steps' files under Software.
					u.F.software.Add(s, "Directory", s, true);
					lB.Items.Add(s);
					lB.SelectedIndex = lB.Items.Count - 1;
					// Office gets two steps and Tools one; the empty second step for Tools is
					// skipped.
					foreach (string step in new[] { "setup.exe /q", s == "Office" ? "patch.exe" : "" })
					{
						u.Feld<TextBox>("tB_soft_step").Text = step;
						if (step.Length != 0) u.Klick("b_soft_step_add");
					}
				}
				// The last one added, Tools, is still selected and moves above Office.
				u.Klick("b_soft_up");
				Assert.Equal(new object[] { "Tools", "Office" }, lB.Items.Cast<object>().ToArray());
				u.Klick("b_done");

				string cmd = File.ReadAllText(Path.Combine(u.Quelle, "$OEM$", "$$", "system32", "RunOnceEx.cmd"));
				// The entries are numbered in list order, so Tools is 001 and its title is the
				// program name.
				Assert.Contains("REG ADD HKLM\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnceEx\\001 /VE /D \"Tools\" /f", cmd);
				// Office's second step, patch.exe, is value 2 under key 002, with its path on the
				// disc under %CDROM%.
				Assert.Contains("\\002 /V 2 /D \"%CDROM%\\Software\\Office\\patch.exe\" /f", cmd);

				u.Feld<RadioButton>("rB_done_soft_batch").Checked = true;
				// Writing again in batch mode must replace the file completely, with no REG ADD
				// lines left from before.
				u.Klick("b_done");
				cmd = File.ReadAllText(Path.Combine(u.Quelle, "$OEM$", "$$", "system32", "RunOnceEx.cmd"));
				// Each program gets one cd into its folder, followed by its steps one per line.
				Assert.Contains(string.Join(Environment.NewLine, "cd /d \"%CDROM%\\Software\\Office\"", "setup.exe /q", "patch.exe"), cmd);
				Assert.DoesNotContain("REG ADD", cmd);

				u.Neu();
				lB = u.Feld<ListBox>("lB_soft");
				Assert.Equal(new object[] { "Tools", "Office" }, lB.Items.Cast<object>().ToArray());
				// Selecting a program shows its own steps, so the steps must be read back per
				// program.
				lB.SelectedIndex = 1;
				Assert.Equal(new object[] { "setup.exe /q", "patch.exe" }, u.Feld<ListBox>("lB_soft_steps").Items.Cast<object>().ToArray());
			}
		}

		/// <summary>
		/// Components: each row's state is on, off or the default, and default rows write nothing
		/// to winnt.sif.
		/// </summary>
		[Fact]
		public void Komponenten()
		{
			using (var u = new Umgebung())
			{
				u.Bearbeiten();
				var lV = u.Feld<ListView>("lV_components");
				// A row holds the key, the shown name and the state, which starts as Standard.
				Assert.Equal(new[] { "AccessOpt", "Eingabehilfen", "Standard" }, Zeile(lV.Items[0]));
				// All rows are switched off first, so row 0 stays off and gives AccessOpt=Off.
				u.Klick("b_all_off");
				u.Waehle("lV_components", 1);
				u.Feld<MenuItem>("mI_on").PerformClick();
				u.Waehle("lV_components", 2);
				// Row 2 is set back to the default, so its key, CharMap as the assert implies, is
				// left out of the file.
				u.Feld<MenuItem>("mI_default").PerformClick();
				u.Klick("b_done");
				string sif = u.Lies("I386/winnt.sif");
				Assert.Contains("AccessOpt=Off", sif);
				Assert.Contains("Calc=On", sif);
				Assert.DoesNotContain("CharMap", sif);

				u.Neu();
				lV = u.Feld<ListView>("lV_components");
				Assert.Equal(new[] { "Calc", "Rechner", "on" }, Zeile(lV.Items[1]));
				// Read back, a state of Off shows as off, and a component with no line shows as
				// Standard.
				Assert.Equal("off", lV.Items[0].SubItems[2].Text);
				Assert.Equal("Standard", lV.Items[2].SubItems[2].Text);
			}
		}

		/// <summary>
		/// Mass-storage drivers: deleting one removes it from every txtsetup.sif section, its .sys
		/// file and its folder, and adding one from a txtsetup.oem writes it back.
		/// </summary>
		[Fact]
		public void Massenspeichertreiber_entfernen_und_hinzufuegen()
		{
			using (var u = new Umgebung())
			{
				// raid appears in the files, hardware-ID, load and SCSI sections; keep.sys and
				// other must survive its removal.
				u.Datei("I386/txtsetup.sif", "[SourceDisksFiles.x86]\r\nraid.sys = 1,,,,,,4_,4,1,,,1,4\r\nkeep.sys = 1\r\n[HardwareIdsDatabase]\r\nPCI\\VEN_1 = \"raid\"\r\nPCI\\VEN_2 = \"other\"\r\n"
					+ "[SCSI.Load]\r\nraid = raid.sys,4\r\nother = other.sys,4\r\n[SCSI]\r\nraid = \"RAID\"\r\nother = \"Other\"\r\n");
				u.Datei("I386/raid.sys", "");
				u.Datei("$OEM$/$1/Drivers/raid/RAID.INF", "");
				u.Bearbeiten();
				var lB = u.Feld<ListBox>("lB_treiber_hdd");
				Assert.Equal(new object[] { "raid" }, lB.Items.Cast<object>().ToArray());
				// A Drivers folder that belongs to a mass-storage driver is listed only here, not
				// among the PnP drivers.
				Assert.Empty(u.Feld<ListBox>("lB_treiber").Items);
				lB.SelectedIndex = 0;
				u.Klick("b_treiber_hdd_delete");

				var sif = new WinNT_sif(System.Text.Encoding.Default);
				sif.read_file(Path.Combine(u.Cpu, "txtsetup.sif"), false);
				// Only keep.sys is left in the files section, and the hardware ID PCI\VEN_1 that
				// pointed at raid is gone as well.
				Assert.Equal("keep.sys", sif.Get("[SourceDisksFiles.x86]"));
				Assert.Equal("PCI\\VEN_2", sif.Get("[HardwareIdsDatabase]"));
				Assert.Equal("other", sif.Get("[SCSI]"));
				Assert.False(File.Exists(Path.Combine(u.Cpu, "raid.sys")));
				Assert.False(Directory.Exists(Path.Combine(u.Quelle, "$OEM$", "$1", "Drivers", "raid")));
				Assert.Empty(lB.Items);

				// Through its dialogs; the key before the chosen driver gives no name and is not listed.
				string oem = Path.Combine(u.Ordner, "oem");
				Directory.CreateDirectory(oem);
				File.WriteAllText(Path.Combine(oem, "b.sys"), "b");
				// Two real drivers, a and b, each with a file section and a hardware ID; only
				// b.sys exists in the folder.
				File.WriteAllText(Path.Combine(oem, "txtsetup.oem"), "[Disks]\r\nd1 = \"Disk\",\\disk1,\\\r\n[scsi]\r\nleer = \"\"\r\na = \"Treiber A\"\r\nb = \"Treiber B\"\r\n"
					+ "[Files.scsi.a]\r\ndriver = d1, a.sys, a\r\n[HardwareIds.scsi.a]\r\nid = \"PCI\\VEN_A\", \"adrv\"\r\n"
					+ "[Files.scsi.b]\r\ndriver = d1, b.sys, b\r\n[HardwareIds.scsi.b]\r\nid = \"PCI\\VEN_B\", \"bdrv\"\r\n");
				// Since leer is not listed, the dialog shows Treiber A and Treiber B, so index 1
				// picks b, whose hardware ID name is bdrv.
				u.Antworten(() => u.Klick("b_treiber_hdd_add"), Umgebung.Oeffne(oem + "\\txtsetup.oem"), f => { ((raid) f).lB_treiber.SelectedIndex = 1; Umgebung.Ok(f); });
				// The sif object is emptied before reading again, so only the new file's content
				// is checked.
				sif.clear();
				sif.read_file(Path.Combine(u.Cpu, "txtsetup.sif"), false);
				// The new driver is listed by its name from the hardware ID line, bdrv, and not by
				// the key b.
				Assert.Equal("other;bdrv", sif.Get("[SCSI]"));
				Assert.Equal("Treiber B", sif.Get("[SCSI]", "bdrv"));
				Assert.Equal("b", File.ReadAllText(Path.Combine(u.Cpu, "b.sys")));
				Assert.Equal(new object[] { "bdrv" }, lB.Items.Cast<object>().ToArray());
				// The whole add ran without a single message box.
				Assert.Empty(u.Meldungen);
			}
		}
	}
}
