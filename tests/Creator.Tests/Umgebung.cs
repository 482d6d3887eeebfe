using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Creator.Tests
{
	/// <summary>
	/// A program folder (language file, config.cfg, win.cfg, boot image, manual, as shipped) holding a
	/// made-up source disc "cd"; Form1 is started in it as the current folder.
	/// </summary>
	public class Umgebung : IDisposable
	{
		public readonly string Ordner, Quelle, Cpu;
		public Form1 F;

		public Umgebung()
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			Ordner = Path.Combine(Path.GetTempPath(), "creator_" + Guid.NewGuid().ToString("N"));
			Quelle = Path.Combine(Ordner, "cd");
			Cpu = Path.Combine(Quelle, "I386");
			Directory.CreateDirectory(Path.Combine(Ordner, "lang"));
			Directory.CreateDirectory(Path.Combine(Ordner, "anleitung"));
			foreach (string f in new[] { "config.cfg", "win.cfg", "xpboot.img", Path.Combine("lang", "deutsch.lng"), Path.Combine("anleitung", "anleitung.htm") })
			{
				File.Copy(Path.Combine(bin, f), Path.Combine(Ordner, f));
			}
			// The disc's Windows is known to win.cfg, so CheckWinCFG asks nothing.
			File.AppendAllText(Path.Combine(Ordner, "win.cfg"), "cdLabel.Deutsch=WXPPRO_DE\r\nlocalgroup.Deutsch=\"Administratoren;Benutzer\"\r\n");
			Datei("I386/prodspec.ini", "[Product Specification]\r\nProduct=Windows XP Professional\r\nLocalization=Deutsch\r\n");
			Datei("I386/dosnet.inf", "[Version]\r\nDriverVer=07/01/2001,5.1.2600.0\r\n\r\n[Miscellaneous]\r\nServicePack=1\r\n");
			Datei("I386/winnt.sif", "[Data]\r\nMsDosInitiated=0\r\n");
			Datei("I386/txtsetup.sif", "");
			Datei("settings.txt", "");
			// The code reads WINNT.SIF, TXTSETUP.SIF and SETTINGS.TXT and writes them in lower
			// case; on Windows that is one file, here links make it one.
			Link("I386/WINNT.SIF", "winnt.sif");
			Link("I386/TXTSETUP.SIF", "txtsetup.sif");
			Link("SETTINGS.TXT", "settings.txt");
			// reg.ex_ on the disc keeps include_Reg_exe from asking.
			Datei("I386/reg.ex_", "");
			Environment.CurrentDirectory = Ordner;
			Starten();
		}

		/// <summary>Starts the program's window; shown, so that its lists keep a selection.</summary>
		public void Starten()
		{
			F = new Form1();
			F.Show();
		}

		public string Datei(string rel, string text)
		{
			string p = Path.Combine(Quelle, rel);
			Directory.CreateDirectory(Path.GetDirectoryName(p));
			File.WriteAllText(p, text);
			return p;
		}

		private void Link(string rel, string ziel)
		{
			Process.Start("ln", "-s " + ziel + " " + Path.Combine(Quelle, rel)).WaitForExit();
		}

		public T Feld<T>(string name)
		{
			return Feld<T>(F, name);
		}

		public static T Feld<T>(object o, string name)
		{
			return (T) o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		/// <summary>Clicks a control the way the window does: through its Click event.</summary>
		public void Klick(string name)
		{
			Klick(Feld<Control>(name));
		}

		public static void Klick(Control c)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
		}

		/// <summary>Selects a row as the user does; the list keeps it once it has its window.</summary>
		public void Waehle(string liste, int i)
		{
			ListView l = Feld<ListView>(liste);
			IntPtr h = l.Handle;
			l.SelectedItems.Clear();
			l.Items[i].Selected = true;
		}

		/// <summary>Reads the disc as b_quelle does after its folder dialog.</summary>
		public void Lesen()
		{
			Feld<Label>("l_quelle").Text = Quelle;
			Assert.True(F.ReadWindowsInfo(Cpu));
		}

		/// <summary>Reads the disc and edits it in place, which opens the pages.</summary>
		public void Bearbeiten()
		{
			Lesen();
			Klick("b_quelle_direkt_bearbeiten");
		}

		/// <summary>Starts the program anew in the same folder and reads the disc again.</summary>
		public void Neu()
		{
			F.Dispose();
			Starten();
			Lesen();
		}

		/// <summary>Captions of the message boxes that Antworten closed.</summary>
		public readonly List<string> Meldungen = new List<string>();

		/// <summary>
		/// Runs the action and answers the modal windows that it opens, in turn, as a user does: a
		/// message box with its first button (its caption goes to Meldungen), any other window with
		/// the next answer, or Cancel once none is left.
		/// </summary>
		public void Antworten(Action aktion, params Action<Form>[] antworten)
		{
			int n = 0;
			var beantwortet = new HashSet<Form>();
			var t = new Timer { Interval = 50 };
			t.Tick += (s, e) =>
			{
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(o => o.Modal);
				if (f == null || !f.Visible || !beantwortet.Add(f)) return;
				if (f.GetType().Name == "MessageBoxForm")
				{
					Meldungen.Add(f.Text);
					f.BeginInvoke((Action) (() => f.Controls.OfType<Button>().First().PerformClick()));
				}
				else
				{
					Action<Form> a = n < antworten.Length ? antworten[n++] : (o => o.DialogResult = DialogResult.Cancel);
					f.BeginInvoke((Action) (() => a(f)));
				}
			};
			t.Start();
			try { aktion(); } finally { t.Dispose(); }
		}

		/// <summary>Answers a folder dialog, or a dialog whose choice is made, with OK.</summary>
		public static void Ok(Form f)
		{
			f.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Types a path (its file after a backslash) into a file dialog and opens it; its folder
		/// first, since the folder that the dialog starts in may be gone.
		/// </summary>
		public static Action<Form> Oeffne(string pfad)
		{
			return f =>
			{
				ComboBox name = f.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox));
				Button oeffnen = f.Controls.OfType<Button>().First(b => b.Text == "Open");
				name.Text = pfad.Substring(0, pfad.LastIndexOf('\\'));
				oeffnen.PerformClick();
				name.Text = pfad;
				oeffnen.PerformClick();
			};
		}

		public string Lies(string rel)
		{
			return File.ReadAllText(Path.Combine(Quelle, rel));
		}

		public void Dispose()
		{
			F.Dispose();
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete(Ordner, true);
		}
	}
}
