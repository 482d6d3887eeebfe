/*
 * Tests for the buttons that change the disc directly: hotfixes, patches, software removal, image
 * building and the service pack. Each builds an Umgebung, seeds files, sets controls by name and
 * clicks, then checks the files written, settings.txt and the lists after reading back with Neu.
 * Parsed sections come from WinNT_sif; images are searched as ASCII text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Creator.Tests
{
	public class KnoepfeTests
	{
		[Fact]
		public void Hotfixes_integrieren_ordnen_und_entfernen()
		{
			using (var u = new Umgebung())
			{
				u.Bearbeiten();
				// An EXE and a CMD hotfix, so the switches given to each kind can be compared.
				foreach (string h in new[] { "KB1.EXE", "KB2.CMD" })
				{
					// As b_hotfix_suchen_Click leaves it after its file dialog.
					u.Feld<Label>("l_hotfix").Text = Path.Combine(u.Ordner, "x" + h);
					File.WriteAllText(u.Feld<Label>("l_hotfix").Text, h);
					u.Feld<Label>("l_hotfix_name").Text = h;
					u.Klick("b_hotfix_integrieren");
				}
				Assert.Equal("KB2.CMD", File.ReadAllText(Path.Combine(u.Cpu, "hotfixes", "KB2.CMD")));
				var lB = u.Feld<ListBox>("lB_hotfixes");
				lB.SelectedIndex = 0;
				// The first hotfix, KB1.EXE, moves below KB2.CMD, and svcpack.inf follows that
				// order.
				u.Klick("b_hotfix_down");
				u.Klick("b_done");

				var inf = new WinNT_sif(Encoding.Default);
				inf.read_file(Path.Combine(u.Cpu, "svcpack.inf"), false);
				// Only the EXE gets the switches /Q /N /Z; the CMD is run as it is.
				Assert.Equal("KB2.CMD;KB1.EXE /Q /N /Z", inf.Get("[SetupHotfixesToRun]"));
				Assert.Equal("\\I386\\hotfixes", inf.Get("[SetupData]", "CatalogSubDir"));
				Assert.Contains("[OptionalSrcDirs]", u.Lies("I386/dosnet.inf"));
				Assert.Contains("hotfixes", u.Lies("I386/dosnet.inf"));
				// The switches are kept in settings.txt, so reading back restores them.
				Assert.Contains("KB1.EXE=/Q /N /Z", u.Lies("settings.txt"));

				u.Neu();
				u.Klick("b_quelle_direkt_bearbeiten");
				lB = u.Feld<ListBox>("lB_hotfixes");
				Assert.Equal(new object[] { "KB2.CMD", "KB1.EXE /Q /N /Z" }, lB.Items.Cast<object>().ToArray());
				lB.SelectedIndex = 0;
				u.Klick("b_hotfix_remove");
				Assert.False(File.Exists(Path.Combine(u.Cpu, "hotfixes", "KB2.CMD")));
				inf.clear();
				inf.read_file(Path.Combine(u.Cpu, "svcpack.inf"), false);
				// Only the remaining hotfix is left in svcpack.inf.
				Assert.Equal("KB1.EXE /Q /N /Z", inf.Get("[SetupHotfixesToRun]"));
			}
		}

		/// <summary>
		/// A patch swaps a file with the patched one and keeps the original as .org; the menu
		/// switches back and forth, and removing restores the original.
		/// </summary>
		[Fact]
		public void Patch_anwenden_umschalten_entfernen()
		{
			using (var u = new Umgebung())
			{
				string datei = u.Datei("I386/NOTEPAD.EXE", "alt");
				string patch = u.Datei("../patch.bin", "neu");
				u.Bearbeiten();
				u.Feld<Label>("l_patch_org_file").Text = u.Quelle + "\\I386\\NOTEPAD.EXE";
				u.Feld<Label>("l_patch_patch_file").Text = patch;
				u.Klick("b_patch_run");
				Assert.Equal("neu", File.ReadAllText(datei));
				Assert.Equal("alt", File.ReadAllText(datei + ".org"));
				Assert.Contains("I386\\NOTEPAD.EXE", u.Lies("settings.txt"));

				var lV = u.Feld<ListView>("lV_patch_list");
				Assert.Equal("Gepatcht", lV.Items[0].SubItems[1].Text);
				u.Waehle("lV_patch_list", 0);
				// Switching to the original keeps the patched copy as .patch.
				u.Feld<MenuItem>("mI_org").PerformClick();
				Assert.Equal("alt", File.ReadAllText(datei));
				Assert.Equal("neu", File.ReadAllText(datei + ".patch"));

				u.Neu();
				u.Klick("b_quelle_direkt_bearbeiten");
				lV = u.Feld<ListView>("lV_patch_list");
				// After reading back, the state shown comes from the files on disc.
				Assert.Equal("Original", lV.Items[0].SubItems[1].Text);
				u.Waehle("lV_patch_list", 0);
				u.Feld<MenuItem>("mI_patch").PerformClick();
				Assert.Equal("neu", File.ReadAllText(datei));
				Assert.Equal("alt", File.ReadAllText(datei + ".org"));

				u.Klick("b_patch_remove");
				Assert.Equal("alt", File.ReadAllText(datei));
				Assert.False(File.Exists(datei + ".org"));
				Assert.Empty(lV.Items);
				Assert.DoesNotContain("NOTEPAD", u.Lies("settings.txt"));
			}
		}

		/// <summary>
		/// Removing a program deletes its folder and its settings section.
		/// </summary>
		[Fact]
		public void Software_entfernen()
		{
			using (var u = new Umgebung())
			{
				u.Datei("Software/Office/setup.exe", "x");
				u.Datei("settings.txt", "[Software.Office]\r\nDirectory=Office\r\n");
				u.Bearbeiten();
				var lB = u.Feld<ListBox>("lB_soft");
				lB.SelectedIndex = 0;
				u.Klick("b_soft_remove");
				Assert.Empty(lB.Items);
				Assert.False(Directory.Exists(Path.Combine(u.Quelle, "Software", "Office")));
				Assert.DoesNotContain("Office", u.Lies("settings.txt"));
			}
		}

		/// <summary>
		/// ASCII keeps one character per byte, so names and labels can be found at their byte
		/// positions in the image.
		/// </summary>
		private static string Inhalt(string iso)
		{
			return Encoding.ASCII.GetString(File.ReadAllBytes(iso));
		}

		[Fact]
		public void Images_in_einem_und_pro_Disk()
		{
			using (var u = new Umgebung())
			{
				// A fixed seed gives the same file content on every run.
				var rnd = new Random(1);
				foreach (string s in new[] { "A", "B" })
				{
					// Two 700 KiB files, A.BIN and B.BIN, each with its settings section.
					byte[] b = new byte[700 * 1024];
					rnd.NextBytes(b);
					Directory.CreateDirectory(Path.Combine(u.Quelle, "Software", s));
					File.WriteAllBytes(Path.Combine(u.Quelle, "Software", s, s + ".BIN"), b);
					File.AppendAllText(Path.Combine(u.Quelle, "settings.txt"), "[Software." + s + "]\r\nDirectory=" + s + "\r\n");
				}
				u.Bearbeiten();
				u.Klick("b_done");
				u.Klick("b_iso_image");
				string iso = u.Quelle + ".iso";
				// The disc label must be in this 80-byte window of the image.
				Assert.Contains("WXPPRO_DE", Inhalt(iso).Substring(32768, 80));
				Assert.Contains("XPBOOT.IMG", Inhalt(iso));
				Assert.Contains("B.BIN", Inhalt(iso));

				u.Feld<RadioButton>("rB_done_pro_disk").Checked = true;
				// With index 3 and a split of 1, the two files end up in two images, the boot
				// image only in the first one.
				u.Feld<ComboBox>("cB_pro_disk").SelectedIndex = 3;
				u.Feld<TextBox>("tB_done_split").Text = "1";
				u.Klick("b_iso_image");
				Assert.Contains("A.BIN", Inhalt(u.Quelle + "_1.iso"));
				Assert.DoesNotContain("B.BIN", Inhalt(u.Quelle + "_1.iso"));
				Assert.Contains("B.BIN", Inhalt(u.Quelle + "_2.iso"));
				Assert.DoesNotContain("XPBOOT.IMG", Inhalt(u.Quelle + "_2.iso"));
				// No third image is made.
				Assert.False(File.Exists(u.Quelle + "_3.iso"));
			}
		}

		/// <summary>
		/// Installing a service pack: a failing program puts everything back, and a working one
		/// raises the service pack by one while the patches stay in place.
		/// </summary>
		[Fact]
		public void Service_Pack_ueber_den_Platzhalter()
		{
			using (var u = new Umgebung())
			{
				u.Datei("I386/NOTEPAD.EXE", "neu");
				u.Datei("I386/NOTEPAD.EXE.org", "alt");
				u.Datei("settings.txt", "[Patch]\r\nI386\\NOTEPAD.EXE\r\n");
				u.Bearbeiten();
				u.Klick("b_done");
				// One that doesn't start: the error is shown, the patch and the form are put back.
				u.Feld<Label>("l_SP").Text = u.Datei("../kein.exe", "kein Programm");
				u.Antworten(() => u.Klick("b_SP_integrieren"));
				Assert.Equal(new[] { ".: b_SP_integrieren_Click :." }, u.Meldungen);
				// After the failure, the form is usable again, the patch is still applied and no
				// tmp folder is left.
				Assert.True(u.F.Enabled);
				Assert.Equal("neu", u.Lies("I386/NOTEPAD.EXE"));
				Assert.False(Directory.Exists(Path.Combine(u.Ordner, "tmp")));
				// ServicePack.exe unpacks to an update folder and raises ServicePack= in
				// dosnet.inf by one.
				u.Feld<Label>("l_SP").Text = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServicePack.exe");
				u.Klick("b_SP_integrieren");
				// The disc reads as service pack 1, so the run brings it to 2.
				Assert.Equal("2", u.Feld<Label>("l_windows_sp").Text);
				Assert.Contains("ServicePack=2", u.Lies("I386/dosnet.inf"));
				Assert.Equal("neu", u.Lies("I386/NOTEPAD.EXE"));
				// The patch survives the service pack, with both the patched file and the .org
				// kept.
				Assert.Equal("alt", u.Lies("I386/NOTEPAD.EXE.org"));
				Assert.False(Directory.Exists(Path.Combine(u.Ordner, "tmp")));
			}
		}
	}
}
