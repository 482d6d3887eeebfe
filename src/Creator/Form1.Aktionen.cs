/*
 * Event handlers of the main form. They turn a copied setup source into an editable working copy
 * and manage what goes into it. Choosing the target folder copies the source there and sets the
 * shared path fields (P_new_cd, P_cpu_dir, P_oem, P_hotfixes and the rest). The user, driver,
 * hotfix, software and service-pack handlers build on those paths, so the target must be chosen
 * first; the tabs that hold them are enabled only after that copy succeeds. Handlers that change
 * the working copy usually finish by calling calculate_custom_size, then ReadForm, then
 * WriteFiles. Text-box handlers filter input as it is typed and put the caret back afterwards.
 */
namespace Creator
{
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using System.Collections;
    
    
    public partial class Form1 : System.Windows.Forms.Form
    {
        
        /// <summary>
        /// Picks the target folder, copies the source into it and points every working path at the
        /// copy. A target inside the source is refused. A non-empty target must be cleared, or the
        /// dialog is shown again. After a successful copy the target box is locked and the editing
        /// tabs are opened.
        /// </summary>
        private void b_ziel_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog FolderBrowserDialog1 = null;
            FolderBrowserDialog1 = new FolderBrowserDialog();
            // The current target is preselected, so a repeated dialog opens where the last choice
            // was.
            FolderBrowserDialog1.Description = GetLocalisedString(language, "dir_4_new_win");
            FolderBrowserDialog1.SelectedPath = l_ziel.Text;
            if (FolderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                l_ziel.Text = FolderBrowserDialog1.SelectedPath;
                // Compares the first source-length + 1 characters of target + "\" with source +
                // "\", ignoring case. Source "C:\src" with target "C:\src\out" gives "C:\src\" on
                // both sides, so the target is refused. Target "C:\src2" gives "C:\src2" against
                // "C:\src\" and is accepted.
                if (string.Compare(l_ziel.Text + "\\", 0, l_quelle.Text + "\\", 0, l_quelle.Text.Length + 1, true) == 0)
                {
                    System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "target_dir_error"), l_ziel.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // The handler calls itself to ask again. It only comes back once the user
                    // cancels or picks a usable folder, and nested calls pile up on the stack.
                    b_ziel_Click(sender, e);
                }
                else
                {
                    if (!(Folder_Empty(l_ziel.Text)))
                    {
                        if (System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "dir_not_empty_clear"), l_ziel.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            Clear_Folder(l_ziel.Text);
                        }
                        else
                        {
                            // The return is needed: once the nested call finishes, this outer call
                            // must not go on with the folder the user refused to clear.
                            b_ziel_Click(sender, e);
                            return;
                        }
                    }
                    b_quelle_auslesen.Enabled = true;
                    // Kept so that a failed copy leaves P_cpu_dir on the source for the next target.
                    string P_cpu_dir_quelle = P_cpu_dir;
                    // For a source longer than three characters, the whole source path inside
                    // P_cpu_dir is swapped for the target. For a short root such as "D:\", only
                    // the drive part "D:" is swapped. With P_cpu_dir "D:\I386" and target
                    // "C:\new", the result is "C:\new\I386".
                    if (l_quelle.Text.Length > 3)
                    {
                        P_cpu_dir = P_cpu_dir.Replace(l_quelle.Text, l_ziel.Text);
                    }
                    else
                    {
                        P_cpu_dir = P_cpu_dir.Replace(l_quelle.Text.Substring(0, 2), l_ziel.Text);
                    }
                    P_new_cd = l_ziel.Text;
                    // Any doubled backslash in the target text is folded into one before the
                    // derived paths below are built from it.
                    P_new_cd = P_new_cd.Replace("\\\\", "\\");
                    P_software = P_new_cd + "\\Software";
                    P_oem = P_new_cd + "\\$OEM$";
                    // The winsif and cd_settings objects are pointed at files inside the copy, so
                    // later edits go there and not to the source.
                    winsif.Path_to_WinNT_sif = P_cpu_dir + "\\winnt.sif";
                    cd_settings.Path_to_WinNT_sif = P_new_cd + "\\settings.txt";
                    P_autologin_reg = P_oem + "\\$$\\system32\\autologin.reg";
                    P_konten_cmd = P_oem + "\\$$\\system32\\konten.cmd";
                    P_RunOnceEx_cmd = P_oem + "\\$$\\system32\\RunOnceEx.cmd";
                    P_treiber = P_oem + "\\$1\\Drivers";
                    P_svcpack_inf = P_cpu_dir + "\\svcpack.inf";
                    P_dosnet_inf = P_cpu_dir + "\\dosnet.inf";
                    // The boot loader file name comes from win_cfg, in the section named after the
                    // selected OS. FindFile looks for it under the current working directory.
                    P_xpboot_img = FindFile(System.Environment.CurrentDirectory, win_cfg.Get("[" + l_windows_OS.Text + "]", "bootloader"));
                    // The form is disabled while Xcopy runs. Both result branches below enable it
                    // again.
                    Enabled = false;
                    if (!new Kopieren(language).Xcopy(l_quelle.Text, P_new_cd))
                    {
                        // A failed copy restores the saved P_cpu_dir, so the next try replaces the
                        // source path again and not a half-changed one.
                        P_cpu_dir = P_cpu_dir_quelle;
                        Enabled = true;
                    }
                    else
                    {
                        Enabled = true;
                        // CatalogSubDir is joined to the new root with exactly one backslash.
                        // "\i386\svc" and "i386\svc" both become P_new_cd + "\i386\svc". An empty
                        // value falls back to a hotfixes folder under P_cpu_dir.
                        P_hotfixes = svcpack_inf.Get("[SetupData]", "CatalogSubDir");
                        if (P_hotfixes.Length != 0)
                        {
                            if (P_hotfixes.StartsWith("\\"))
                            {
                                P_hotfixes = P_new_cd + P_hotfixes;
                            }
                            else
                            {
                                P_hotfixes = P_new_cd + "\\" + P_hotfixes;
                            }
                        }
                        else
                        {
                            P_hotfixes = P_cpu_dir + "\\hotfixes";
                        }
                        // The hotfix folder is created here, so later hotfix handlers can rely on
                        // it existing.
                        if (!(System.IO.Directory.Exists(P_hotfixes)))
                        {
                            System.IO.Directory.CreateDirectory(P_hotfixes);
                        }
                        include_Reg_exe();
                        CheckSoft();
                        calculate_custom_size();
                        // This first calculation is given the source path; the handlers further
                        // down pass P_new_cd.
                        calculate_win_lite(l_quelle.Text);
                        // The target group is locked once the copy is done, and the editing tabs
                        // are opened.
                        gB_ziel.Enabled = false;
                        gB_SP.Enabled = true;
                        tP_done.Enabled = true;
                        tP_hotfixes.Enabled = true;
                        tP_winnt_sif.Enabled = true;
                        tP_users.Enabled = true;
                        tP_treiber.Enabled = true;
                        tP_soft.Enabled = true;
                        tP_patch.Enabled = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Stores the chosen service pack executable and enables the button that integrates it.
        /// </summary>
        private void b_SP_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog OpenFileDialog1 = null;
            OpenFileDialog1 = new OpenFileDialog();
            OpenFileDialog1.InitialDirectory = l_SP.Text;
            OpenFileDialog1.Filter = "Programme (*.exe)|*.exe";
            if (OpenFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                l_SP.Text = OpenFileDialog1.FileName;
                b_SP_integrieren.Enabled = true;
                b_SP_integrieren.Focus();
            }
        }
        
        private void cB_monitor_size_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Only the entry at index 4 enables the two size boxes. Every other entry disables
            // them again.
            if (cB_monitor_size.SelectedIndex == 4)
            {
                tB_monitor_size_x.Enabled = true;
                tB_monitor_size_y.Enabled = true;
                tB_monitor_size_x.Focus();
            }
            else
            {
                tB_monitor_size_x.Enabled = false;
                tB_monitor_size_y.Enabled = false;
            }
        }
        
        private void cB_monitor_rate_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // As with the size box, only index 4 enables the free refresh-rate box.
            if (cB_monitor_rate.SelectedIndex == 4)
            {
                tB_monitor_rate.Enabled = true;
                tB_monitor_rate.Focus();
            }
            else
            {
                tB_monitor_rate.Enabled = false;
            }
        }
        
        /// <summary>
        /// Shared TextChanged handler; sender is cast to TextBox, so it may only be attached to
        /// text boxes. Double quotes are stripped from every box. Setting Text moves the caret, so
        /// the saved SelectionStart is put back. A changed Text raises TextChanged again, and that
        /// second pass ends because the filtered text comes through unchanged.
        /// </summary>
        private void tB_TextChanged(object sender, System.EventArgs e)
        {
            TextBox TempTextBox;
            TempTextBox = ((TextBox)sender);
            int selection_start;
            selection_start = TempTextBox.SelectionStart;
            TempTextBox.Text = ClearFrom(TempTextBox.Text, "\"");
            if (ReferenceEquals(TempTextBox, tB_treiber_name))
            {
                // Driver names are filtered to letters, digits, dot and underscore. The integrate
                // button is enabled only while a name is left.
                TempTextBox.Text = CheckFor(TempTextBox.Text, "qwertzuiopasdfghjklyxcvbnmQWERTZUIOPASDFGHJKLYXCVBNM._1234567890");
                if (TempTextBox.Text.Length != 0)
                {
                    b_treiber_integrieren.Enabled = true;
                }
                else
                {
                    b_treiber_integrieren.Enabled = false;
                }
            }
            if (ReferenceEquals(TempTextBox, tB_user_name))
            {
                // The add-user button follows the name box: enabled when it holds text, disabled
                // when empty.
                if (TempTextBox.Text.Length != 0)
                {
                    b_add_user.Enabled = true;
                }
                else
                {
                    b_add_user.Enabled = false;
                }
            }
            if (selection_start >= 0)
            {
                TempTextBox.SelectionStart = selection_start;
            }
            // The split box is filtered to digits after the caret has been put back. This is the
            // last step of the handler.
            if (ReferenceEquals(TempTextBox, tB_done_split))
            {
                TempTextBox.Text = CheckFor(TempTextBox.Text, "1234567890");
            }
        }
        
        /// <summary>
        /// Product key boxes: text is upper-cased and filtered to letters and digits. While a box
        /// is below MaxLength, the caret is put back. Once a box is full, focus moves on: key 1 to
        /// key 2 through key 4 to key 5, and any other sender to cB_monitor_size.
        /// </summary>
        private void tB_product_key_TextChanged(object sender, System.EventArgs e)
        {
            TextBox TempTextBox;
            TempTextBox = ((TextBox)sender);
            int selection_start;
            selection_start = TempTextBox.SelectionStart;
            TempTextBox.Text = TempTextBox.Text.ToUpper();
            TempTextBox.Text = CheckFor(TempTextBox.Text, "QWERTZUIOPASDFGHJKLYXCVBNM1234567890");
            if (TempTextBox.Text.Length < TempTextBox.MaxLength && selection_start != -1)
            {
                TempTextBox.SelectionStart = selection_start;
            }
            else if (ReferenceEquals(TempTextBox, tB_product_key_1))
            {
                tB_product_key_2.Focus();
            }
            else if (ReferenceEquals(TempTextBox, tB_product_key_2))
            {
                tB_product_key_3.Focus();
            }
            else if (ReferenceEquals(TempTextBox, tB_product_key_3))
            {
                tB_product_key_4.Focus();
            }
            else if (ReferenceEquals(TempTextBox, tB_product_key_4))
            {
                tB_product_key_5.Focus();
            }
            else
            {
                cB_monitor_size.Focus();
            }
        }
        
        /// <summary>
        /// Monitor boxes take digits only. A full x box passes focus to y, and a full y box passes
        /// it to cB_monitor_farben. Any other full box keeps focus.
        /// </summary>
        private void tB_monitor_settings_TextChanged(object sender, System.EventArgs e)
        {
            TextBox TempTextBox;
            TempTextBox = ((TextBox)sender);
            int selection_start;
            selection_start = TempTextBox.SelectionStart;
            TempTextBox.Text = CheckFor(TempTextBox.Text, "1234567890");
            if (selection_start != -1)
            {
                if (TempTextBox.Text.Length < TempTextBox.MaxLength)
                {
                    TempTextBox.SelectionStart = selection_start;
                }
                else if (ReferenceEquals(TempTextBox, tB_monitor_size_x))
                {
                    tB_monitor_size_y.Focus();
                }
                else if (ReferenceEquals(TempTextBox, tB_monitor_size_y))
                {
                    cB_monitor_farben.Focus();
                }
            }
        }
        
        /// <summary>
        /// Upper-cases the text, turns spaces into underscores, then keeps only letters, digits,
        /// "_", "-" and ".". For example "my pc" becomes "MY_PC".
        /// </summary>
        private void tB_comp_arbgr_TextChanged(object sender, System.EventArgs e)
        {
            TextBox TempTextBox;
            TempTextBox = ((TextBox)sender);
            int selection_start;
            selection_start = TempTextBox.SelectionStart;
            TempTextBox.Text = TempTextBox.Text.ToUpper();
            TempTextBox.Text = TempTextBox.Text.Replace(" ", "_");
            TempTextBox.Text = CheckFor(TempTextBox.Text, "QWERTZUIOPASDFGHJKLYXCVBNM_-.1234567890");
            if (selection_start >= 0)
            {
                TempTextBox.SelectionStart = selection_start;
            }
        }
        
        /// <summary>
        /// Adds a user after several checks. An empty trimmed name does nothing. The two password
        /// boxes must match, and the name must be new and must differ from the computer name.
        /// Groups come from l_user_localgroup or, if that is empty, from the localgroup dialog.
        /// </summary>
        private void b_add_user_Click(object sender, System.EventArgs e)
        {
            string Temp_user_name;
            string Temp_user_groups;
            localgroup FindGroups;
            string local_win_groups;
            string user_pass;
            IEnumerator TempEnumerator;
            char[] TempChars = null;
            int user_number;
            
            string name;
            TempChars = ";".ToCharArray();
            // user.Get() is read as one string of names separated by semicolons. Each part is
            // checked against the new name below.
            TempEnumerator = user.Get().Split(TempChars).GetEnumerator();
            Temp_user_name = tB_user_name.Text.Trim(null);
            user_pass = tB_user_pass.Text.Trim(null);
            Temp_user_groups = l_user_localgroup.Text;
            if (Temp_user_name.Length == 0)
            {
            }
            else if (string.Compare(tB_user_pass.Text, tB_user_pass_2.Text, false) != 0)
            {
                System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "login_error"));
            }
            else
            {
                while (TempEnumerator.MoveNext())
                {
                    name = TempEnumerator.Current.ToString();
                    // The duplicate check is case-sensitive, while the computer-name check below
                    // ignores case.
                    if (string.Compare(name, Temp_user_name) == 0)
                    {
                        System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "user_exist_already"), Temp_user_name, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                if (string.Compare(Temp_user_name, tB_comp_name.Text, true) == 0)
                {
                    System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "name_exist_as_computer"), Temp_user_name, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    if (Temp_user_groups.Length != 0)
                    {
                        user.Add(Temp_user_name, "pass", false, user_pass, true, true);
                        user.Add(Temp_user_name, "localgroup", false, Temp_user_groups, true, true);
                    }
                    else
                    {
                        // The group list shown in the dialog comes from win_cfg for the selected
                        // OS and Windows language. The dialog opens at the mouse position.
                        local_win_groups = win_cfg.Get("[" + l_windows_OS.Text + "]", "localgroup." + l_windows_language.Text);
                        FindGroups = new localgroup(language, local_win_groups, MousePosition);
                        if (FindGroups.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            Temp_user_groups = FindGroups.groups;
                            if (Temp_user_groups.Length != 0)
                            {
                                user.Add(Temp_user_name, "pass", false, user_pass, true, true);
                                user.Add(Temp_user_name, "localgroup", false, Temp_user_groups, true, true);
                            }
                            else
                            {
                                // An empty group selection or a cancelled dialog leaves without
                                // storing anything. The form fields stay filled.
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The name is added to lV_user and cB_autologin in the same order, so both
                    // lists share indices. b_remove_user_Click relies on that.
                    lV_user.Items.Add(Temp_user_name);
                    user_number = lV_user.Items.Count;
                    lV_user.Items[user_number - 1].SubItems.Add(Temp_user_groups);
                    cB_autologin.Items.Add(Temp_user_name);
                    tB_user_pass.Text = "";
                    tB_user_pass_2.Text = "";
                    tB_user_name.Text = "";
                    l_user_localgroup.Text = "";
                    // The first user added enables the user list and the autologin choice, and
                    // selects that user for autologin.
                    if (lV_user.Items.Count == 1)
                    {
                        lV_user.Enabled = true;
                        chck_kein_autologin.Enabled = true;
                        chck_kein_autologin.Checked = false;
                        cB_autologin.SelectedIndex = 0;
                    }
                }
            }
        }
        
        private void lV_user_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int number;
            number = lV_user.SelectedIndices.Count;
            if (number != 0)
            {
                b_remove_user.Enabled = true;
            }
            else
            {
                b_remove_user.Enabled = false;
            }
        }
        
        /// <summary>
        /// Takes the first selected index. The remove button is enabled only while a row is
        /// selected, which keeps the index valid. The same index is removed from cB_autologin,
        /// since both lists are filled in step.
        /// </summary>
        private void b_remove_user_Click(object sender, System.EventArgs e)
        {
            int index;
            string user_name = null;
            index = lV_user.SelectedIndices[0];
            user_name = lV_user.Items[index].Text;
            lV_user.Items.RemoveAt(index);
            cB_autologin.Items.RemoveAt(index);
            user.Delete(user_name);
            if (lV_user.Items.Count != 0)
            {
                lV_user.Enabled = true;
            }
            else
            {
                // With no users left, the list is disabled and autologin is switched off.
                lV_user.Enabled = false;
                chck_kein_autologin.Enabled = false;
                chck_kein_autologin.Checked = true;
            }
        }
        
        /// <summary>
        /// One handler for three buttons; the sender picks the text written into column 2 of every
        /// component row. A sender that is not one of the three writes null. Each row must already
        /// have a subitem at index 2.
        /// </summary>
        private void b_all_Click(object sender, System.EventArgs e)
        {
            int i;
            string state;
            state = null;
            if (ReferenceEquals(sender, b_all_on))
            {
                state = "on";
            }
            else if (ReferenceEquals(sender, b_all_off))
            {
                state = "off";
            }
            else if (ReferenceEquals(sender, b_all_def))
            {
                state = "Standard";
            }
            for (i = 0; i < lV_components.Items.Count; i += 1)
            {
                lV_components.Items[i].SubItems[2] = new ListViewItem.ListViewSubItem(lV_components.Items[i], state);
            }
        }
        
        /// <summary>
        /// Runs the service pack against the working copy. The package is unpacked with -U -X into
        /// a temporary folder, then update.exe runs with -S set to P_new_cd. Cover_Patch runs
        /// before and Restore_Patch after, on success and on error. Both processes are waited for
        /// on the UI thread.
        /// </summary>
        private void b_SP_integrieren_Click(object sender, System.EventArgs e)
        {
            Process TempProcess;
            string Temp_SP = null;
            try
            {
                Enabled = false;
                TempProcess = new Process();
                // The service pack is unpacked into a temporary SP folder under the user's Templates
                // folder, and the folder is removed again after the update.
                Temp_SP = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Templates) + "\\SP";
                Cover_Patch();
                System.IO.Directory.CreateDirectory(Temp_SP);
                TempProcess.StartInfo.FileName = l_SP.Text;
                TempProcess.StartInfo.Arguments = string.Format("-U -X:\"{0}\"", Temp_SP);
                TempProcess.Start();
                TempProcess.WaitForExit();
                // update.exe is looked for in three fixed places, in this order. FindFile searches
                // the whole unpacked folder only if none of them exists.
                TempProcess.StartInfo.FileName = Temp_SP + "\\update\\update.exe";
                if (!(System.IO.File.Exists(TempProcess.StartInfo.FileName)))
                {
                    TempProcess.StartInfo.FileName = Temp_SP + "\\i386\\update\\update.exe";
                }
                if (!(System.IO.File.Exists(TempProcess.StartInfo.FileName)))
                {
                    TempProcess.StartInfo.FileName = Temp_SP + "\\amd64\\update\\update.exe";
                }
                if (!(System.IO.File.Exists(TempProcess.StartInfo.FileName)))
                {
                    TempProcess.StartInfo.FileName = FindFile(Temp_SP, "update.exe");
                }
                TempProcess.StartInfo.Arguments = string.Format("-S:\"{0}\"", P_new_cd);
                TempProcess.Start();
                TempProcess.WaitForExit();
                System.IO.Directory.Delete(Temp_SP, true);
                // Windows information is read again after the update, then the patch is restored
                // and the sizes are recalculated.
                ReadWindowsInfo();
                Restore_Patch();
                calculate_win_lite(P_new_cd);
                calculate_custom_size();
                Enabled = true;
            }
            catch (Exception ex)
            {
                // The form, the covered patch and the unpacked folder are put back as after a run.
                System.Windows.Forms.MessageBox.Show(ex.ToString(), ".: b_SP_integrieren_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // If the error comes before Temp_SP is set, it is still null. Directory.Exists
                // returns false for null, so nothing is deleted.
                if (System.IO.Directory.Exists(Temp_SP))
                {
                    System.IO.Directory.Delete(Temp_SP, true);
                }
                Restore_Patch();
                Enabled = true;
            }
        }
        
        /// <summary>
        /// Writes the settings files only when ReadForm succeeds. The ISO button is enabled only
        /// after such a write. Sizes are recalculated and the form is enabled again either way.
        /// </summary>
        private void b_done_Click(object sender, System.EventArgs e)
        {
            b_done.Enabled = false;
            b_iso_image.Enabled = false;
            Enabled = false;
            if (ReadForm())
            {
                WriteFiles();
                b_iso_image.Enabled = true;
            }
            else
            {
                b_iso_image.Enabled = false;
            }
            calculate_win_lite(P_new_cd);
            calculate_custom_size();
            b_done.Enabled = true;
            Enabled = true;
        }
        
        /// <summary>
        /// Adds a driver folder under the name typed in tB_treiber_name. Names are compared
        /// case-insensitively with those already listed. The chosen folder must hold at least one
        /// .INF file, or the dialog is shown again by calling this handler once more.
        /// </summary>
        private void b_treiber_integrieren_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog FolderBrowserDialog1 = null;
            FolderBrowserDialog1 = new FolderBrowserDialog();
            IEnumerator enu = null;
            enu = lB_treiber.Items.GetEnumerator();
            while (enu.MoveNext())
            {
                if (string.Compare(tB_treiber_name.Text, (string)(enu.Current), true) == 0)
                {
                    System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "driver_exist_already"), tB_treiber_name.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            FolderBrowserDialog1.Description = string.Format(GetLocalisedString(language, "select_dir_4_driver"), tB_treiber_name.Text);
            // The last accepted driver folder is reused as the start folder.
            FolderBrowserDialog1.SelectedPath = P_last_drive_dir;
            if (FolderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (System.IO.Directory.GetFiles(FolderBrowserDialog1.SelectedPath, "*.INF").Length == 0)
                {
                    System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "driver_inf_not_found"), tB_treiber_name.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    b_treiber_integrieren_Click(sender, e);
                }
                else
                {
                    P_last_drive_dir = FolderBrowserDialog1.SelectedPath;
                    // The name is listed before copying. A failed copy removes it again.
                    lB_treiber.Items.Add(tB_treiber_name.Text);
                    b_treiber_integrieren.Enabled = false;
                    // There are three cases. A folder outside the new disc is copied. A folder
                    // inside it, but not at its final place, is moved. A folder already at its
                    // final place is reported as existing. The appended backslash keeps a sibling folder
                    // such as "C:\new2" from counting as inside "C:\new". A failed copy takes the
                    // driver off the list again.
                    if (string.Compare(P_new_cd + "\\", 0, FolderBrowserDialog1.SelectedPath + "\\", 0, P_new_cd.Length + 1, true) != 0)
                    {
                        if (!new Kopieren(language).Xcopy(FolderBrowserDialog1.SelectedPath, P_treiber + "\\" + tB_treiber_name.Text))
                        {
                            lB_treiber.Items.Remove(tB_treiber_name.Text);
                        }
                    }
                    else if (string.Compare(FolderBrowserDialog1.SelectedPath, P_treiber + "\\" + tB_treiber_name.Text) != 0)
                    {
                        System.IO.Directory.Move(FolderBrowserDialog1.SelectedPath, P_treiber + "\\" + tB_treiber_name.Text);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "driver_exist_already"), tB_treiber_name.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    b_treiber_integrieren.Enabled = true;
                    tB_treiber_name.Text = "";
                    calculate_custom_size();
                    // ReadForm's result is not checked here; the files are written in any case.
                    ReadForm();
                    WriteFiles();
                }
            }
        }
        
        /// <summary>
        /// The driver folder is deleted before the list entry is removed, so a failed delete leaves
        /// the entry in place. With no selection, SelectedIndex is -1 and the lookup throws; the
        /// catch shows that as a message. The next item takes over the selection; removing the last
        /// one leaves none selected.
        /// </summary>
        private void b_treiber_entfernen_Click(object sender, System.EventArgs e)
        {
            int index;
            string driver = null;
            try
            {
                index = lB_treiber.SelectedIndex;
                driver = (string)(lB_treiber.Items[index]);
                System.IO.Directory.Delete(P_treiber + "\\" + driver, true);
                lB_treiber.Items.RemoveAt(index);
                if (lB_treiber.Items.Count > index)
                {
                    lB_treiber.SelectedIndex = index;
                }
                calculate_custom_size();
                ReadForm();
                WriteFiles();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString(), ".: b_treiber_entfernen_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        private void lB_treiber_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lB_treiber.SelectedIndex > -1)
            {
                b_treiber_entfernen.Enabled = true;
            }
            else
            {
                b_treiber_entfernen.Enabled = false;
            }
        }
        
        private void b_hotfix_suchen_Click(object sender, System.EventArgs e)
        {
            string Temp_DateiName;
            OpenFileDialog OpenFileDialog1 = null;
            My TempMy;
            int letzter_punkt, erster_punkt;
            System.IO.FileInfo TempFileInfo = null;
            OpenFileDialog1 = new OpenFileDialog();
            OpenFileDialog1.InitialDirectory = l_hotfix.Text;
            OpenFileDialog1.FileName = "";
            OpenFileDialog1.Filter = "Programme (*.exe; *.com)|*.exe;*.com|Batch (*.bat; *.cmd)|*.bat;*.cmd|Alle Dateien (*.*)|*.*";
            if (OpenFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                l_hotfix.Text = OpenFileDialog1.FileName;
                TempFileInfo = new System.IO.FileInfo(l_hotfix.Text);
                Temp_DateiName = TempFileInfo.Name;
                erster_punkt = Temp_DateiName.IndexOf(".");
                letzter_punkt = Temp_DateiName.LastIndexOf(".");
                // A rename is asked for unless the name is in 8.3 form: one dot, at most 8
                // characters before it and at most 3 after. "Q123456.exe" passes (dot at 7, 11 - 7 = 4). A name without a dot of 4 or
                // more characters, such as "setup", gives 5 - (-1) = 6 and is also sent to the
                // rename dialog.
                if (letzter_punkt > 8 || letzter_punkt != erster_punkt || Temp_DateiName.Length - erster_punkt > 4)
                {
                    TempMy = new My(language);
                    TempMy.l_datei_name_lang.Text = Temp_DateiName;
                    TempMy.tB_datei_name_kurz.Text = Temp_DateiName;
                    if (TempMy.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Temp_DateiName = TempMy.tB_datei_name_kurz.Text;
                    }
                    else
                    {
                        return;
                    }
                }
                l_hotfix_name.Text = Temp_DateiName;
                b_hotfix_integrieren.Enabled = true;
            }
        }
        
        private void lB_hotfixes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lB_hotfixes.SelectedIndex > -1)
            {
                b_hotfix_remove.Enabled = true;
                b_hotfix_up.Enabled = true;
                b_hotfix_down.Enabled = true;
                // Up is disabled on the first entry and down on the last. A single entry disables
                // both.
                if (lB_hotfixes.SelectedIndex == 0)
                {
                    b_hotfix_up.Enabled = false;
                }
                if (lB_hotfixes.SelectedIndex + 1 == lB_hotfixes.Items.Count)
                {
                    b_hotfix_down.Enabled = false;
                }
            }
            else
            {
                b_hotfix_remove.Enabled = false;
                b_hotfix_up.Enabled = false;
                b_hotfix_down.Enabled = false;
            }
        }
        
        /// <summary>
        /// Only the text before the first space in a list entry is used as the key and the file
        /// name. "KB1.exe extra" becomes "KB1.exe". The settings entry is deleted before the file.
        /// </summary>
        private void b_hotfix_remove_Click(object sender, System.EventArgs e)
        {
            string hotfix = null;
            int index;
            int leerzeichen;
            try
            {
                index = lB_hotfixes.SelectedIndex;
                hotfix = (string)(lB_hotfixes.Items[index]);
                leerzeichen = hotfix.IndexOf(" ");
                if (leerzeichen != -1)
                {
                    hotfix = hotfix.Substring(0, leerzeichen);
                }
                hotfixes_changed = true;
                cd_settings.Delete("[Hotfixes]", hotfix);
                hotfix = P_hotfixes + "\\" + hotfix;
                // The tab is locked and a wait cursor shown while the file is deleted. The catch
                // below puts both back if anything throws.
                tP_hotfixes.Enabled = false;
                this.Cursor = Cursors.WaitCursor;
                if (System.IO.File.Exists(hotfix))
                {
                    System.IO.File.Delete(hotfix);
                }
                tP_hotfixes.Enabled = true;
                this.Cursor = Cursors.Default;
                lB_hotfixes.Items.RemoveAt(index);
                if (lB_hotfixes.Items.Count > index)
                {
                    lB_hotfixes.SelectedIndex = index;
                }
                calculate_custom_size();
                ReadForm();
                WriteFiles();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString(), ".: b_hotfix_remove_Click :.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                tP_hotfixes.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }
        
        /// <summary>
        /// One handler for both buttons; the sender decides the direction. Setting SelectedIndex
        /// raises SelectedIndexChanged, which updates the up and down buttons for the new place.
        /// Only hotfixes_changed records the move; nothing is written here.
        /// </summary>
        private void b_hotfix_up_and_down(object sender, System.EventArgs e)
        {
            int index;
            object item = null;
            index = lB_hotfixes.SelectedIndex;
            item = lB_hotfixes.Items[index];
            // The item is removed before it is inserted at the new index. The up and down buttons
            // are disabled at the list ends, so index stays within range.
            lB_hotfixes.Items.RemoveAt(index);
            if (ReferenceEquals(sender, b_hotfix_up))
            {
                index -= 1;
            }
            else
            {
                index += 1;
            }
            lB_hotfixes.Items.Insert(index, item);
            lB_hotfixes.SelectedIndex = index;
            hotfixes_changed = true;
        }
        
        /// <summary>
        /// Appends one install step to the selected software entry. A missing Steps value counts as
        /// 0. With Steps "2", the text is stored as Step_3 and Steps becomes "3". A non-numeric
        /// Steps value makes int.Parse throw. The selection handler is called again to refresh the
        /// step display.
        /// </summary>
        private void b_soft_step_add_Click(object sender, System.EventArgs e)
        {
            string soft = null;
            int steps;
            string Temp_String = null;
            soft = lB_soft.Items[lB_soft.SelectedIndex].ToString();
            Temp_String = software.Get(soft, "Steps");
            if (Temp_String.Length != 0)
            {
                steps = int.Parse(Temp_String);
            }
            else
            {
                steps = 0;
            }
            steps += 1;
            software.Add(soft, "Step_" + steps.ToString(), tB_soft_step.Text, true);
            software.Add(soft, "Steps", steps.ToString(), true);
            lB_soft_SelectedIndexChanged(lB_soft, null);
            tB_soft_step.Text = "";
        }
        
        /// <summary>
        /// Adds a software entry under the typed name, either as chosen files or as a whole folder,
        /// below P_software. Names already listed are refused, ignoring case. Sizes are
        /// recalculated and the files written at the end, even when a dialog was cancelled.
        /// </summary>
        private void b_soft_add_Click(object sender, System.EventArgs e)
        {
            string Temp_Soft;
            IEnumerator enu;
            FolderBrowserDialog FolderBrowserDialog1;
            OpenFileDialog OpenFileDialog1;
            int N;
            string Temp_File2;
            string Temp_File = null;
            int TempInt;
            Temp_File = P_software + "\\" + tB_soft_name.Text;
            OpenFileDialog1 = new OpenFileDialog();
            FolderBrowserDialog1 = new FolderBrowserDialog();
            if (!(System.IO.Directory.Exists(P_software)))
            {
                System.IO.Directory.CreateDirectory(P_software);
            }
            enu = lB_soft.Items.GetEnumerator();
            while (enu.MoveNext())
            {
                if (string.Compare(tB_soft_name.Text, enu.Current.ToString(), true) == 0)
                {
                    System.Windows.Forms.MessageBox.Show(GetLocalisedString(language, "soft_exist_already"), tB_soft_name.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            if (rB_soft_1_file.Checked)
            {
                tP_soft.Enabled = false;
                this.Cursor = Cursors.Default;
                OpenFileDialog1.Filter = "Alle Dateien (*.*)|*.*";
                OpenFileDialog1.Multiselect = true;
                // The Directory key is written before the file dialog opens, so it is stored even
                // if the dialog is cancelled.
                software.Add(tB_soft_name.Text, "Directory", tB_soft_name.Text, true);
                if (P_last_soft_file.Length != 0)
                {
                    // The last file chosen is preset, so the dialog opens near it.
                    OpenFileDialog1.FileName = P_last_soft_file;
                }
                if (OpenFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    enu = OpenFileDialog1.FileNames.GetEnumerator();
                    TempInt = 0;
                    if (!(System.IO.Directory.Exists(Temp_File)))
                    {
                        System.IO.Directory.CreateDirectory(Temp_File);
                    }
                    while (enu.MoveNext())
                    {
                        Temp_Soft = enu.Current.ToString();
                        P_last_soft_file = Temp_Soft;
                        N = Temp_Soft.LastIndexOf("\\");
                        // N points at the last backslash and the substring keeps it, so
                        // "C:\dl\setup.exe" becomes Temp_File + "\setup.exe". The File_n values
                        // stored below also begin with that backslash.
                        Temp_File2 = Temp_File + Temp_Soft.Substring(N, Temp_Soft.Length - N);
                        // A file already at its destination is not copied, since File.Copy onto
                        // itself throws. Ignoring case matches how Windows treats paths. Copies
                        // get Normal attributes, which clears read-only and similar flags.
                        if (string.Compare(Temp_Soft, Temp_File2, true) != 0)
                        {
                            System.IO.File.Copy(Temp_Soft, Temp_File2, true);
                            System.IO.File.SetAttributes(Temp_File2, System.IO.FileAttributes.Normal);
                        }
                        TempInt += 1;
                        // Files is rewritten on each pass and ends up holding the count. Two files
                        // give File_1, File_2 and Files "2".
                        software.Add(tB_soft_name.Text, "File_" + TempInt.ToString(), Temp_Soft.Substring(N, Temp_Soft.Length - N), true);
                        software.Add(tB_soft_name.Text, "Files", TempInt.ToString(), true);
                    }
                    lB_soft.Items.Add(tB_soft_name.Text);
                    tB_soft_name.Text = "";
                    lB_soft.SelectedIndex = lB_soft.Items.Count - 1;
                }
                tP_soft.Enabled = true;
                this.Cursor = Cursors.Default;
            }
            else
            {
                // Folder mode copies the chosen folder's contents into Software\<name> and
                // remembers the folder as the next start point.
                FolderBrowserDialog1.Description = string.Format("Suchen Sie den Ordner von\n{0}", tB_soft_name.Text);
                FolderBrowserDialog1.SelectedPath = P_last_soft_dir;
                if (FolderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    P_last_soft_dir = FolderBrowserDialog1.SelectedPath;
                    new Kopieren(language).Xcopy(FolderBrowserDialog1.SelectedPath, P_software + "\\" + tB_soft_name.Text);
                    software.Add(tB_soft_name.Text, "Directory", tB_soft_name.Text, true);
                    lB_soft.Items.Add(tB_soft_name.Text);
                    lB_soft.SelectedIndex = lB_soft.Items.Count - 1;
                    tB_soft_name.Text = "";
                }
            }
            calculate_custom_size();
            ReadForm();
            WriteFiles();
        }
        
        private void tB_soft_name_TextChanged(object sender, System.EventArgs e)
        {
            int selection_start;
            selection_start = tB_soft_name.SelectionStart;
            // Characters that are not valid in a file name are removed, separators included,
            // because the name becomes one folder under Software.
            tB_soft_name.Text = ClearFrom(tB_soft_name.Text, new string(System.IO.Path.GetInvalidFileNameChars()));
            if (selection_start >= 0)
            {
                tB_soft_name.SelectionStart = selection_start;
            }
            // The add button is enabled only while a name is left after filtering.
            if (tB_soft_name.Text.Length != 0)
            {
                b_soft_add.Enabled = true;
            }
            else
            {
                b_soft_add.Enabled = false;
            }
        }
    }
}
