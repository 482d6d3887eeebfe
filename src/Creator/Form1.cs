/*
 * Event handlers behind the Creator form's tabs. The software tab keeps an ordered list of
 * installers, each with a "Steps" count and "Step_1" to "Step_n" entries in the software store,
 * and its step list and that store are kept in step. The patch tab swaps files under P_new_cd by
 * renaming them between their plain, ".org" and ".patch" names. The driver tab copies a
 * mass-storage driver described by a txtsetup.oem into P_cpu_dir and P_treiber and records it in
 * txtsetup.sif. The remaining handlers switch controls on and off to match radio buttons, check
 * boxes and selections.
 */
namespace Creator {
	using System;
	using System.IO;
	using System.Text;
	using System.Diagnostics;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Rebuilds the step list for the selected installer from the software store. The "Steps"
		/// value gives the count, and entries "Step_1" up to that count are added in order. For
		/// example, "Steps" = "3" lists Step_1, Step_2 and Step_3. An index of -1 means nothing is
		/// selected, which disables the step group and all move and remove buttons.
		/// </summary>
		private void lB_soft_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int i, j;
			string sn;
			string p = null;

			i = lB_soft.SelectedIndex;
			lB_soft_steps.Items.Clear();
			tB_soft_step.Text = "";
			if (i != -1)
			{
				gB_soft_steps.Enabled = true;
				b_soft_remove.Enabled = true;
				// Up is disabled on the first row and down on the last row, so b_soft_up_and_down
				// never moves past either end. With 4 items, index 3 disables down.
				if (i == 0) b_soft_up.Enabled = false; else b_soft_up.Enabled = true;
				if ((i + 1) == lB_soft.Items.Count) b_soft_down.Enabled = false; else b_soft_down.Enabled = true;
				p = lB_soft.Items[i].ToString();
				sn = software.Get(p, "Steps");
				int steps = 0;
				// An empty "Steps" value counts as zero steps; any other value must parse as an
				// integer or int.Parse throws.
				if (sn.Length != 0) steps = int.Parse(sn);
				for (j = 1; j <= steps; j++)
				{
					lB_soft_steps.Items.Add(software.Get(p, "Step_" + j.ToString()));
				}
			}
			else
			{
				gB_soft_steps.Enabled = false;
				b_soft_remove.Enabled = false;
				b_soft_up.Enabled = false;
				b_soft_down.Enabled = false;
			}
		}

		/// <summary>
		/// Shared by the up and down buttons, with the sender choosing the direction. It reorders
		/// only the list box, not the software store. Setting SelectedIndex fires
		/// lB_soft_SelectedIndexChanged again, which reloads the steps and updates the buttons for
		/// the new position.
		/// </summary>
		private void b_soft_up_and_down(object sender, System.EventArgs e)
		{
			int i;
			object o = null;

			i = lB_soft.SelectedIndex;
			o = lB_soft.Items[i];
			lB_soft.Items.RemoveAt(i);
			if (sender == b_soft_up) i--; else i++;
			lB_soft.Items.Insert(i, o);
			lB_soft.SelectedIndex = i;
		}

		private void tB_soft_step_TextChanged(object sender, System.EventArgs e)
		{
			if (tB_soft_step.Text.Length != 0) b_soft_step_add.Enabled = true;
			else b_soft_step_add.Enabled = false;
		}

		/// <summary>
		/// Same bounds rule as the installer list: up is off on row 0 and down on the last row.
		/// This keeps b_soft_step_up_and_down within range.
		/// </summary>
		private void lB_soft_steps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int i = lB_soft_steps.SelectedIndex;

			if (i != -1)
			{
				if (i == 0) b_soft_step_up.Enabled = false; else b_soft_step_up.Enabled = true;
				if ((i + 1) == lB_soft_steps.Items.Count) b_soft_step_down.Enabled = false; else b_soft_step_down.Enabled = true;
				b_soft_step_remove.Enabled = true;
			}
			else
			{
				b_soft_step_up.Enabled = false;
				b_soft_step_down.Enabled = false;
				b_soft_step_remove.Enabled = false;
			}
		}

		/// <summary>
		/// Swaps the selected step with its neighbour, both in the list box and in the software
		/// store. List indices start at 0 and step keys start at 1, so n is index + 1. For example,
		/// moving index 2 up gives sn = "Step_3", n becomes 2, sn1 = "Step_2", and the item is
		/// reinserted at index 1.
		/// </summary>
		private void b_soft_step_up_and_down(object sender, System.EventArgs e)
		{
			int i;
			string p = null;
			int n;
			string sn, sn1;
			object o = null;
			string s = null;

			p = lB_soft.Items[lB_soft.SelectedIndex].ToString();
			n = lB_soft_steps.SelectedIndex + 1;
			i = lB_soft_steps.SelectedIndex;
			o = lB_soft_steps.Items[i];
			sn = "Step_" + n.ToString();
			lB_soft_steps.Items.RemoveAt(i);
			if (sender == b_soft_step_up) 
			{
				n--;
				lB_soft_steps.Items.Insert(i - 1, o);
				lB_soft_steps.SelectedIndex = i - 1;
			}
			else
			{
				n++;
				lB_soft_steps.Items.Insert(i + 1, o);
				lB_soft_steps.SelectedIndex = i + 1;
			}
			sn1 = "Step_" + n.ToString();
			// The old value of sn is held in s before sn is rewritten with sn1's value. s is then
			// written into sn1, so the two entries trade places.
			s = software.Get(p, sn);
			software.Add(p, sn, software.Get(p, sn1), true);
			software.Add(p, sn1, s, true);
		}

		/// <summary>
		/// Removes a step by shifting every later step down one key, then deleting the last key and
		/// lowering "Steps". For example, with Steps = 4 and the second row removed (n = 2): Step_2
		/// takes Step_3, Step_3 takes Step_4, Step_4 is deleted, and Steps becomes 3.
		/// </summary>
		private void b_soft_step_remove_Click(object sender, System.EventArgs e)
		{
			string p = null;

			p = lB_soft.Items[lB_soft.SelectedIndex].ToString();
			int j, k, i;
			int n = lB_soft_steps.SelectedIndex + 1;
			i = lB_soft_steps.SelectedIndex;
			k = int.Parse(software.Get(p, "Steps"));
			for (j = n; j < k; j++) software.Add(p, "Step_" + j.ToString(), software.Get(p, "Step_" + (j + 1).ToString()), true);
			software.Delete(p, "Step_" + k.ToString());
			k--;
			software.Add(p, "Steps", k.ToString(), true);
			lB_soft_steps.Items.RemoveAt(i);
			// Selecting the same index moves the selection onto the row that followed the removed
			// one. If the last row was removed, nothing is selected.
			if (i < lB_soft_steps.Items.Count) lB_soft_steps.SelectedIndex = i;
		}

		/// <summary>
		/// Sets the menu check marks from the selected component's third column. That column is
		/// compared case-insensitively with the localised "on" and "off" texts, and any other value
		/// counts as default.
		/// </summary>
		private void cM_components_Popup(object sender, System.EventArgs e)
		{
			int i;
			string n, o;
			string s = null;

			n = GetLocalisedString(language, "win_components_on");
			o = GetLocalisedString(language, "win_components_off");
			if (lV_components.SelectedIndices.Count != 0)
			{
				i = lV_components.SelectedIndices[0];
				mI_on.Enabled = true;
				mI_off.Enabled = true;
				mI_default.Enabled = true;
			}
			else
			{
				mI_on.Enabled = false;
				mI_off.Enabled = false;
				mI_default.Enabled = false;
				return;
			}
			// i is only assigned in the branch above; the else branch returns, so i is set when
			// execution reaches here.
			s = lV_components.Items[i].SubItems[2].Text;
			if (string.Compare(s, n, true) == 0)
			{
				mI_on.Checked = true;
				mI_off.Checked = false;
				mI_default.Checked = false;
			}
			else
				if (string.Compare(s, o, true) == 0)
				{
					mI_on.Checked = false;
					mI_off.Checked = true;
					mI_default.Checked = false;
				}
				else
				{
					mI_on.Checked = false;
					mI_off.Checked = false;
					mI_default.Checked = true;
				}
		}

		/// <summary>
		/// Writes the localised state text into the third column of the first selected row. It
		/// relies on cM_components_Popup having disabled this item when no row is selected.
		/// </summary>
		private void mI_on_Click(object sender, System.EventArgs e)
		{
			int i = lV_components.SelectedIndices[0];
			lV_components.Items[i].SubItems[2].Text = GetLocalisedString(language, "win_components_on");
		}

		private void mI_off_Click(object sender, System.EventArgs e)
		{
			int i = lV_components.SelectedIndices[0];
			lV_components.Items[i].SubItems[2].Text = GetLocalisedString(language, "win_components_off");
		}

		private void mI_default_Click(object sender, System.EventArgs e)
		{
			int i = lV_components.SelectedIndices[0];
			lV_components.Items[i].SubItems[2].Text = GetLocalisedString(language, "win_components_default");
		}

		/// <summary>
		/// Picks an original file below P_new_cd and turns it into a path relative to that folder.
		/// For example, P_new_cd "C:\cd" and "C:\cd\i386\x.dll" give "i386\x.dll". If a patch-list
		/// row already has exactly that text (case-sensitive), a message is shown and the dialog
		/// reopens through recursion. The break then ends this call's loop.
		/// </summary>
		private void b_patch_org_suchen_Click(object sender, System.EventArgs e)
		{
			string s;
			OpenFileDialog f = null;
			
			IEnumerator enumerator = null;
			string item = null;
			f = new OpenFileDialog();
			f.Filter = "Alle Dateien (*.*)|*.*";
			f.FileName = "";
			f.InitialDirectory = P_new_cd;
			if (f.ShowDialog() == DialogResult.OK)
			{
				l_patch_org_file.Text = f.FileName;
				s = f.FileName;
				// Replace removes every occurrence of P_new_cd, not only the leading one, and
				// Substring(1) drops the separator left at the start.
				s = s.Replace(P_new_cd, "");
				s = s.Substring(1);
				enumerator = this.lV_patch_list.Items.GetEnumerator();
				while (enumerator.MoveNext())
				{
					item = ((ListViewItem) (enumerator.Current)).Text;
					if (string.Compare(item, s) == 0)
					{
						MessageBox.Show(GetLocalisedString(language, "mod_exist_already"), s, MessageBoxButtons.OK, MessageBoxIcon.Information);
						b_patch_org_suchen_Click(sender, e);
						break;
					}
				}
			}
		}

		/// <summary>
		/// The filter is saved and put back after the dialog, even though the dialog is created
		/// fresh here.
		/// </summary>
		private void b_patch_patch_suchen_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog f = null;
			string str = null;

			f = new OpenFileDialog();
			str = f.Filter;
			f.Filter = "Alle Dateien (*.*)|*.*";
			if (f.ShowDialog() == DialogResult.OK)
			{
				l_patch_patch_file.Text = f.FileName;
			}
			f.Filter = str;
		}

		/// <summary>
		/// Choosing an original file unlocks the patch-file group. Choosing a patch file then
		/// unlocks the run button in l_patch_patch_file_TextChanged.
		/// </summary>
		private void l_patch_org_file_TextChanged(object sender, System.EventArgs e)
		{
			if (l_patch_org_file.Text.Length != 0) gB_patch_patchfile.Enabled = true;
			else gB_patch_patchfile.Enabled = false;
		}

		private void l_patch_patch_file_TextChanged(object sender, System.EventArgs e)
		{
			if (l_patch_patch_file.Text.Length != 0) b_patch_run.Enabled = true;
			else b_patch_run.Enabled = false;
		}

		/// <summary>
		/// Puts the original back in place: the active file is renamed to ".patch" and the ".org"
		/// copy is renamed to the plain name. For example, x.dll becomes x.dll.patch and x.dll.org
		/// becomes x.dll. Nothing happens when the item is already checked.
		/// </summary>
		private void mI_org_Click(object sender, System.EventArgs e)
		{
			string s = null;
			int i = lV_patch_list.SelectedIndices[0];

			if (!mI_org.Checked)
			{
				lV_patch_list.Items[i].SubItems[1].Text = GetLocalisedString(language, "win_file_original");
				s = lV_patch_list.Items[i].Text;
				s = P_new_cd + "\\" + s;
				// The active file has to be moved aside first, because File.Move throws if the
				// destination name already exists.
				if (File.Exists(s))
				{
					File.Move(s, s + ".patch");
				}
				if (File.Exists(s + ".org"))
				{
					File.Move(s + ".org", s);
				}
			}
		}

		/// <summary>
		/// Mirror of mI_org_Click: the active file becomes ".org" and the ".patch" copy takes the
		/// plain name.
		/// </summary>
		private void mI_patch_Click(object sender, System.EventArgs e)
		{
			string s = null;
			int i = lV_patch_list.SelectedIndices[0];

			if (!mI_patch.Checked)
			{
				lV_patch_list.Items[i].SubItems[1].Text = GetLocalisedString(language, "win_file_moded");
				s = lV_patch_list.Items[i].Text;
				s = P_new_cd + "\\" + s;
				if (File.Exists(s))
				{
					File.Move(s, s + ".org");
				}
				if (File.Exists(s + ".patch"))
				{
					File.Move(s + ".patch", s);
				}
			}
		}

		/// <summary>
		/// A row whose second column matches the localised "original" text case-insensitively
		/// checks the original item; any other text checks the patched item.
		/// </summary>
		private void cM_patch_list_Popup(object sender, System.EventArgs e)
		{
			string s = null;
			int i;

			if (lV_patch_list.SelectedIndices.Count != 0)
			{
				i = lV_patch_list.SelectedIndices[0];
				mI_org.Enabled = true;
				mI_patch.Enabled = true;
			}
			else
			{
				mI_org.Enabled = false;
				mI_patch.Enabled = false;
				return;
			}
			s = lV_patch_list.Items[i].SubItems[1].Text;
			if (string.Compare(s, GetLocalisedString(language, "win_file_original"), true) == 0)
			{
				mI_org.Checked = true;
				mI_patch.Checked = false;
			}
			else
			{
				mI_org.Checked = false;
				mI_patch.Checked = true;
			}
		}

		/// <summary>
		/// A ".patch" file means the original is active, so only the patch copy is deleted.
		/// Otherwise the patched file is active, so it is deleted and the ".org" copy is renamed
		/// back. The row is then removed and b_done_Click is called. Any exception is shown in a
		/// message box.
		/// </summary>
		private void b_patch_remove_Click(object sender, System.EventArgs e)
		{
			string s = null;
			int i;

			try 
			{
				if (lV_patch_list.SelectedIndices.Count != 0) 
				{
					i = lV_patch_list.SelectedIndices[0];
					s = lV_patch_list.Items[i].Text;
					s = P_new_cd + "\\" + s;
					if (File.Exists(s + ".patch")) 
					{
						File.Delete(s + ".patch");
					} 
					else 
					{
						if (File.Exists(s)) 
						{
							File.Delete(s);
						}
						File.Move(s + ".org", s);
					}
					lV_patch_list.Items.RemoveAt(i);
					b_done_Click(b_done, null);
				}
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.ToString(), ".: b_patch_remove_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void lV_patch_list_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lV_patch_list.SelectedIndices.Count != 0) b_patch_remove.Enabled = true; 
			else b_patch_remove.Enabled = false;
		}

		private void lL_about_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Hands the link's LinkData string to Process.Start.
			Process.Start(e.Link.LinkData as string);
		}

		private void lB_treiber_hdd_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lB_treiber_hdd.SelectedIndex > -1) b_treiber_hdd_delete.Enabled = true;
			else b_treiber_hdd_delete.Enabled = false;
		}

		/// <summary>
		/// Integrates a mass-storage driver. The OS's SourceDisksFiles suffix comes from win_cfg,
		/// and the user picks a txtsetup.oem. The description of each [scsi] key is offered in the
		/// raid dialog. For the chosen key, every "driver" line in [Files.scsi.&lt;key&gt;] is
		/// copied into P_cpu_dir and registered in txtsetup.sif. The disk's folder is then copied
		/// to P_treiber\&lt;id&gt;. The form is disabled while this runs and re-enabled on success,
		/// on cancel and on exception. Cancelling the dialog or a missing file reopens the picker
		/// recursively.
		/// </summary>
		private void b_treiber_hdd_add_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog f;
			string source_dir;
			WinNT_sif m;
			IEnumerator enumerator;
			char[] semikolon, komma;
			WinNT_sif win_nt;
			string driver, driver_name;
			char[] anfuehrungszeichen;
			string driver_file, instDrv;
			object[] row;
			string[] txt;
			string driver_sec, id_sec;
			string[] txt1;
			raid r;
			ArrayList schluessel;
			string ordner;
			string hw_id, drv_id;

			drv_id = null;
			driver_file = null;

			try 
			{
				semikolon = ";".ToCharArray();
				komma = ",".ToCharArray();
				anfuehrungszeichen = "\"".ToCharArray();
				f = new OpenFileDialog();
				ordner = win_cfg.Get("[" + l_windows_OS.Text + "]", "SourceDisksFiles");
				driver = "1,,,,,,4_,4,1,,,1,4";
				ordner = "[SourceDisksFiles." + ordner + "]";

				f.CheckFileExists = true;
				f.CheckPathExists = true;
				f.FileName = "txtsetup.oem";
				f.Filter = "txtsetup.oem|*.oem";
				f.Title = "txtsetup.oem";
				if (f.ShowDialog() == DialogResult.OK) 
				{
					this.Enabled = false;
					if (File.Exists(f.FileName)) 
					{
						r = new raid(language);
						// source_dir has no trailing backslash. The disk folder from [Disks] is
						// appended to it directly, so that folder value is expected to start with
						// a backslash, as in "C:\drv" + "\x86" + "\" + "a.sys".
						source_dir = f.FileName.Substring(0, f.FileName.LastIndexOf("\\"));
						win_nt = new WinNT_sif(Encoding.Default);
						win_nt.read_file(f.FileName, false);
						m = new WinNT_sif(Encoding.Default);
						m.read_file(P_cpu_dir + "\\" + "txtsetup.sif", false);
						txt1 = win_nt.Get("[Disks]").Split(semikolon);
						txt = win_nt.Get("[scsi]").Split(semikolon);
						schluessel = new ArrayList();
						enumerator = txt.GetEnumerator();
						while (enumerator.MoveNext()) 
						{
							driver_sec = enumerator.Current.ToString();
							// The section-only Get is split on semicolons into [scsi] keys. Each
							// key's value is read, and its first comma field, without quotes, is
							// the name shown in the list.
							driver_sec = win_nt.Get("[scsi]", driver_sec).Split(komma)[0].Trim(anfuehrungszeichen);
							// Keys with an empty name are skipped in both lists, so schluessel
							// stays index-aligned with the dialog list.
							if (driver_sec.Length != 0) 
							{
								r.lB_treiber.Items.Add(driver_sec);
								schluessel.Add(enumerator.Current);
							}
						}
						if (r.ShowDialog() == DialogResult.OK)
						{
							// schluessel holds the [scsi] keys of the listed names, in the dialog's order.
							driver_sec = schluessel[r.lB_treiber.SelectedIndex].ToString();
							driver_name = win_nt.Get("[scsi]", driver_sec).Split(komma)[0].Trim(anfuehrungszeichen);
							enumerator = win_nt.GetMore("[Files.scsi." + driver_sec + "]", "driver").GetEnumerator();
							while (enumerator.MoveNext())
							{
								// A "driver" line has the fields disk tag, file name and id
								// section, read here as driver_file, instDrv and id_sec.
								txt = enumerator.Current.ToString().Split(komma);
								driver_file = txt[0].Trim().Trim(anfuehrungszeichen);
								instDrv = txt[1].Trim().Trim(anfuehrungszeichen);
								id_sec = txt[2].Trim().Trim(anfuehrungszeichen);
								// driver_file changes meaning here: the disk tag is replaced by
								// the third field of that disk's [Disks] entry, which is the
								// folder holding the files.
								driver_file = win_nt.Get("[Disks]", driver_file).Split(komma)[2].Trim().Trim(anfuehrungszeichen);
								m.Add(ordner, instDrv, false, driver, false, true);
								File.Copy(source_dir + driver_file + "\\" + instDrv, P_cpu_dir + "\\" + instDrv, true);
								// Hardware IDs come from the section named by the line's id field.
								// If that section is empty, the section named after the [scsi] key
								// is used instead.
								row = win_nt.GetMore("[HardwareIds.scsi." + id_sec + "]", "id");
								if (row.Length == 0) 
								{
									row = win_nt.GetMore("[HardwareIds.scsi." + driver_sec + "]", "id");
								}
								IEnumerator enumerator1 = row.GetEnumerator();
								while (enumerator1.MoveNext()) 
								{
									txt1 = enumerator1.Current.ToString().Split(komma);
									hw_id = txt1[0].Trim().Trim(anfuehrungszeichen);
									drv_id = txt1[1].Trim().Trim(anfuehrungszeichen);
									// Each hardware ID adds three sif entries: the ID pointing to
									// drv_id, drv_id loading instDrv with ",4", and drv_id named
									// by the driver description.
									m.Add("[HardwareIdsDatabase]", hw_id, false, drv_id, true, true);
									m.Add("[SCSI.Load]", drv_id, false, instDrv + ",4", false, true);
									m.Add("[SCSI]", drv_id, false, driver_name, true, true);
								}
							}
							m.write_file(P_cpu_dir + "\\" + "txtsetup.sif");
							// drv_id now holds the ID from the last hardware-ID line processed,
							// and it serves as both the list entry and the P_treiber folder name.
							lB_treiber_hdd.Items.Add(drv_id);
							driver_sec = P_treiber + "\\" + drv_id;
							if (Directory.Exists(driver_sec))
							{
								// Any existing folder for this ID is removed first, so the copy
								// below starts from an empty folder.
								Directory.Delete(driver_sec, true);
							}
							new Kopieren(language).Xcopy(source_dir + driver_file, driver_sec);
							b_done_Click(b_done, null);
						}
						else
						{
							b_treiber_hdd_add_Click(sender, e);
						}
					}
					else
					{
						MessageBox.Show(GetLocalisedString(language, "driver_oem_not_found"), f.FileName);
						b_treiber_hdd_add_Click(sender, e);
					}
					this.Enabled = true;
				}
			}
			catch (Exception ex1)
			{
				MessageBox.Show(ex1.ToString(), ".: b_treiber_hdd_add_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Enabled = true;
			}
		}

		/// <summary>
		/// Undoes b_treiber_hdd_add_Click for the selected ID. The driver file is read from
		/// [SCSI.Load] before that entry is deleted. Every [HardwareIdsDatabase] key whose value
		/// equals the ID (case-insensitive) is removed, and then the file and ID entries are
		/// removed. After the sif is written, the P_treiber folder and the copied file in P_cpu_dir
		/// are deleted.
		/// </summary>
		private void b_treiber_hdd_delete_Click(object sender, System.EventArgs e)
		{
			WinNT_sif w;
			string ordner, driver_id, dir, file;
			IEnumerator enumerator;
			char[] semicolon, komma, anfuehrungszeichen;
			string driver_sec = null;

			semicolon = ";".ToCharArray();
			komma = ",".ToCharArray();
			anfuehrungszeichen = "\"".ToCharArray();
			ordner = win_cfg.Get("[" + l_windows_OS.Text + "]", "SourceDisksFiles");
			ordner = "[SourceDisksFiles." + ordner + "]";
			driver_id = lB_treiber_hdd.SelectedItem.ToString();
			w = new WinNT_sif(Encoding.Default);
			w.read_file(P_cpu_dir + "\\txtsetup.sif", false);
			file = w.Get("[SCSI.Load]", driver_id).Split(komma)[0].Trim().Trim(anfuehrungszeichen);
			enumerator = w.Get("[HardwareIdsDatabase]").Split(semicolon).GetEnumerator();
			while (enumerator.MoveNext()) 
			{
				driver_sec = enumerator.Current.ToString().Trim().Trim(anfuehrungszeichen);
				if (string.Compare(driver_id, w.Get("[HardwareIdsDatabase]", driver_sec), true) == 0) 
				{
					w.Delete("[HardwareIdsDatabase]", driver_sec);
				}
			}
			w.Delete(ordner, file);
			w.Delete("[SCSI.Load]", driver_id);
			w.Delete("[SCSI]", driver_id);
			w.write_file(P_cpu_dir + "\\txtsetup.sif");
			dir = P_treiber + "\\" + driver_id;
			if (Directory.Exists(dir)) {
				Directory.Delete(dir, true);
			}
			file = P_cpu_dir + "\\" + file;
			if (File.Exists(file))
			{
				File.Delete(file);
			}
			lB_treiber_hdd.Items.RemoveAt(lB_treiber_hdd.SelectedIndex);
			b_done_Click(b_done, null);
		}

		private void b_about_help_Click(object sender, System.EventArgs e)
		{
			// Opens the help menu at the button's top-left corner.
			cM_help.Show(b_about_help, new Point(0, 0));
		}

		/// <summary>
		/// Each help item is enabled only if its file exists under Environment.CurrentDirectory.
		/// </summary>
		private void cM_help_Popup(object sender, System.EventArgs e)
		{
			if (File.Exists(Environment.CurrentDirectory + "\\anleitung\\anleitung.htm"))
			{
				mI_html.Enabled = true;
			}
			else
			{
				mI_html.Enabled = false;
			}
			if (File.Exists(Environment.CurrentDirectory + "\\wucdchelp.chm"))
			{
				mI_zentenia.Enabled = true;
			}
			else
			{
				mI_zentenia.Enabled = false;
			}
		}

		private void mI_html_Click(object sender, System.EventArgs e)
		{
			Process.Start(Environment.CurrentDirectory + "\\anleitung\\anleitung.htm");
		}

		private void mI_zentenia_Click(object sender, System.EventArgs e)
		{
			// Uses the bare file name; cM_help_Popup checked for this file in
			// Environment.CurrentDirectory.
			Process.Start("wucdchelp.chm");
		}

		// LITE FOLDER
		private void lV_done_lite_dir_remove_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The lite button is enabled only while at least one folder is checked.
			try 
			{
				if (lV_done_lite_dir_remove.CheckedItems.Count != 0) {
					b_done_lite.Enabled = true;
				} else {
					b_done_lite.Enabled = false;
				}
			} 
			catch (Exception ex1 ) 
			{
				MessageBox.Show(ex1.ToString(), ".: lV_done_lite_dir_remove_MouseUp :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Deletes each checked folder under P_new_cd with all of its contents, then recalculates
		/// the sizes. The MouseUp handler is called with nulls, which it ignores, so the button is
		/// re-evaluated. An exception stops at the first failing folder, and folders already
		/// deleted stay deleted.
		/// </summary>
		private void b_done_lite_Click(object sender, System.EventArgs e)
		{
			string d;
			IEnumerator enumerator = null;
			ListViewItem item = null;

			try 
			{
				enumerator = lV_done_lite_dir_remove.CheckedItems.GetEnumerator();
				while (enumerator.MoveNext()) 
				{
					item = (ListViewItem) enumerator.Current;
					d = item.Text;
					d = P_new_cd + "\\" + d;
					Directory.Delete(d, true);
				}
				calculate_win_lite(P_new_cd);
				calculate_custom_size();
				lV_done_lite_dir_remove_MouseUp(null, null);
			} 
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), ".: b_done_lite_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void rB_done_pro_disk_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rB_done_pro_disk.Checked) cB_pro_disk.Enabled = true; else cB_pro_disk.Enabled = false;
			// Re-runs the combo handler so the split box follows the radio button's new state.
			cB_pro_disk_SelectedIndexChanged(null, null);
		}

		private void cB_pro_disk_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The split size box is enabled only for the disk option with index 3 while the disk
			// radio button is checked.
			if (rB_done_pro_disk.Checked && cB_pro_disk.SelectedIndex == 3)
			{
				tB_done_split.Enabled = true;
				b_iso_image.Enabled = false;
			}
			else
			{
				tB_done_split.Enabled = false;
				b_iso_image.Enabled = false;
			}
		}

		private void rB_done_soft_batch_CheckedChanged(object sender, System.EventArgs e)
		{
			b_iso_image.Enabled = false;
		}

		/// <summary>
		/// Account fields are enabled only when the domain option is chosen and the account box is
		/// checked; otherwise they are all off.
		/// </summary>
		private void chckB_comp_account_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rB_domain.Checked)
			{
				l_domain_pass.Enabled = chckB_comp_account.Checked;
				tB_domain_admin.Enabled = chckB_comp_account.Checked;
				tB_domain_pass.Enabled = chckB_comp_account.Checked;
				l_domain_admin.Enabled = chckB_comp_account.Checked;
			}
			else
			{
				l_domain_pass.Enabled = false;
				tB_domain_admin.Enabled = false;
				tB_domain_pass.Enabled = false;
				l_domain_admin.Enabled = false;
			}
		}

		/// <summary>
		/// Domain and workgroup boxes follow their own radio buttons. The account handler is then
		/// called so its fields follow the new choice.
		/// </summary>
		private void rB_domain_CheckedChanged(object sender, System.EventArgs e)
		{
			tB_domain.Enabled = rB_domain.Checked;
			tB_arbeitsgruppe.Enabled = rB_workgroup.Checked;
			chckB_comp_account.Enabled = rB_domain.Checked;
			chckB_comp_account_CheckedChanged(sender, null);
		}

		private void rB_win_dir_custom_CheckedChanged(object sender, System.EventArgs e)
		{
			tB_win_ordner.Enabled = rB_win_dir_custom.Checked;
		}

		/// <summary>
		/// Each adapter text box is enabled only for its own radio button, and Check_Net_For_ADD is
		/// run again.
		/// </summary>
		private void rB_Net_adapter_x_CheckedChanged(object sender, System.EventArgs e)
		{
			tB_Net_adapter_MAC.Enabled = rB_Net_adapter_MAC.Checked;
			tB_Net_adapter_PnP_ID.Enabled = rB_Net_adapter_PnP_ID.Checked;
			Check_Net_For_ADD();
		}

		private void rB_NET_DHCP_CheckedChanged(object sender, System.EventArgs e)
		{
			// The static IP, subnet and gateway fields are enabled only when rB_NET_NO_DHCP is
			// checked.
			l_NET_GATEWAY.Enabled = rB_NET_NO_DHCP.Checked;
			l_NET_IP.Enabled = rB_NET_NO_DHCP.Checked;
			l_NET_SUBNETZMASK.Enabled = rB_NET_NO_DHCP.Checked;
			tB_NET_GATEWAY.Enabled = rB_NET_NO_DHCP.Checked;
			tB_NET_IP.Enabled = rB_NET_NO_DHCP.Checked;
			tB_NET_SUBNETZMASK.Enabled = rB_NET_NO_DHCP.Checked;
			Check_Net_For_ADD();
		}

		private void tB_NET_IP_TextChanged(object sender, System.EventArgs e)
		{
			Check_Net_For_ADD();
		}

		private void lV_NET_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lV_NET.SelectedIndices.Count != 0) b_NET_DELETE.Enabled = true; 
			else b_NET_DELETE.Enabled = false;
		}

		/// <summary>
		/// Adds one adapter row. The adapter column holds "*" for any adapter, "0x" plus the MAC
		/// (for example "0x00AA"), or the PnP ID. Then come the connection name, YES/NO for DHCP,
		/// IP, subnet, gateway, DNS, WINS and the NetBIOS combo index. With DHCP the three address
		/// columns are filled with empty strings, so every row has the same nine columns.
		/// </summary>
		private void b_NET_ADD_Click(object sender, System.EventArgs e)
		{
			string s = null;
			int i = 0;

			if (rB_Net_adapter_x.Checked) s = "*";
			else if (rB_Net_adapter_MAC.Checked) s = "0x" + tB_Net_adapter_MAC.Text;
			else s = tB_Net_adapter_PnP_ID.Text;
			lV_NET.Items.Add(s);
			i = lV_NET.Items.Count - 1;
			s = tB_Net_connection.Text;
			lV_NET.Items[i].SubItems.Add(s);
			if (rB_NET_DHCP.Checked) 
			{
				s = "YES";
				lV_NET.Items[i].SubItems.Add(s);
				lV_NET.Items[i].SubItems.Add("");
				lV_NET.Items[i].SubItems.Add("");
				lV_NET.Items[i].SubItems.Add("");
			} 
			else 
			{
				s = "NO";
				lV_NET.Items[i].SubItems.Add(s);
				s = tB_NET_IP.Text;
				lV_NET.Items[i].SubItems.Add(s);
				s = tB_NET_SUBNETZMASK.Text;
				lV_NET.Items[i].SubItems.Add(s);
				s = tB_NET_GATEWAY.Text;
				lV_NET.Items[i].SubItems.Add(s);
			}
			s = tB_NET_DNS.Text;
			lV_NET.Items[i].SubItems.Add(s);
			s = tB_NET_WINS.Text;
			lV_NET.Items[i].SubItems.Add(s);
			int j = cB_NET_BIOS.SelectedIndex;
			s = j.ToString();
			lV_NET.Items[i].SubItems.Add(s);
			// The input boxes are cleared once the row is added.
			tB_Net_adapter_MAC.Text = "";
			tB_Net_adapter_PnP_ID.Text = "";
			tB_Net_connection.Text = "";
			tB_NET_DNS.Text = "";
			tB_NET_GATEWAY.Text = "";
			tB_NET_IP.Text = "";
			tB_NET_SUBNETZMASK.Text = "";
			tB_NET_WINS.Text = "";
		}

		private void b_NET_DELETE_Click(object sender, System.EventArgs e)
		{
			// Relies on the delete button being enabled only while a row is selected.
			int i = lV_NET.SelectedIndices[0];
			lV_NET.Items.RemoveAt(i);
		}
	}
}
