/*
 * Helpers and handlers of the main form that turn a Windows setup source folder into an editable
 * disc tree. b_quelle_Click asks for a source folder and tries each of its subfolders with
 * ReadWindowsInfo(CPU). That call sets P_cpu_dir, reads the version labels, checks win_cfg through
 * CheckWinCFG, loads the setup files into the shared WinNT_sif fields and calls FillForm.
 * b_quelle_direkt_bearbeiten_Click then builds the P_* paths from l_quelle and P_cpu_dir, resolves
 * the hotfix folder, secures a reg.exe and computes sizes before enabling the work tabs.
 * Cover_Patch and Restore_Patch move the files listed under [Patch] between the disc and a "tmp"
 * folder in the working directory, so they are meant to run in pairs.
 */
namespace Creator
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;

	public partial class Form1 : Form
	{

		#region Methoden

		/// <summary>
		/// Walks path depth first and returns every folder, path itself included, that directly
		/// holds a *.INF file, each followed by ";". For example, a root with a.inf and a subfolder
		/// x with b.inf gives "root;root\x;". If no folder matches, the result stays null.
		/// </summary>
		public string get_directories_with_inf(string path)
		{
			string tmp = null;

			if(Directory.GetFiles(path, "*.INF").Length != 0)
			{
				tmp = path + ";";
			}
			
			IEnumerator ienum = null;
			ienum = Directory.GetDirectories(path).GetEnumerator();
			while(ienum.MoveNext())
			{
				// A subfolder without any INF returns null, and string concatenation treats null
				// as empty, so nothing is added.
				tmp = tmp + get_directories_with_inf(ienum.Current.ToString());
			}
			return tmp;
		}

		/// <summary>
		/// Keeps asking for a folder until in_path\f_name exists, starting the dialog at the last
		/// folder tried. It returns the full file path; on Cancel it calls Module.exit(0) instead
		/// of changing the folder.
		/// </summary>
		public string FindFile(string in_path, string f_name)
		{
			FolderBrowserDialog fd = null;
			fd = new FolderBrowserDialog();

			while(!File.Exists(in_path + "\\" + f_name))
			{
				// The localized text receives the file name as {0} and the folder searched as {1}.
				fd.Description = string.Format(GetLocalisedString(language, "file_in_dir_not_found"), f_name, in_path) ;
				fd.SelectedPath = in_path;
				if(fd.ShowDialog() == DialogResult.OK)
				{
					in_path = fd.SelectedPath;
				}
				else
				{
					Module.exit(0);
				}
			}
			return in_path + "\\" + f_name;
		}

		/// <summary>
		/// Arguments replace any earlier ones, so one Process object can be started again and
		/// again, as CheckWinCFG does. WaitForExit blocks the caller until the program ends, so its
		/// output files exist when this returns.
		/// </summary>
		public void Start_exe(Process p, string Arguments)
		{
			p.StartInfo.Arguments = Arguments;
			p.Start();
			p.WaitForExit();
		}

		/// <summary>
		/// True only when the folder holds neither subfolders nor files; Directory.GetDirectories
		/// throws if the folder does not exist.
		/// </summary>
		public bool Folder_Empty(string folder)
		{
			if(Directory.GetDirectories(folder).Length != 0)
			{
				return false;
			}
			if(Directory.GetFiles(folder).Length != 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Empties folder but keeps the folder itself. Returns false after showing the exception
		/// text, and true when every entry was removed.
		/// </summary>
		public bool Clear_Folder(string folder)
		{
			string tmp;
			IEnumerator f_dir, f_files;

			try
			{
				f_dir = Directory.GetDirectories(folder).GetEnumerator();
				while (f_dir.MoveNext())
				{
					tmp = f_dir.Current.ToString();
					// Attributes are reset first, on the folder and everything below it, because
					// read-only entries cannot be deleted. Subfolders go before files, the folder
					// itself is kept, and on failure earlier deletions stay done.
					File.SetAttributes(tmp, FileAttributes.Normal);
					new Kopieren(language).SetAttrebutes(tmp);
					Directory.Delete(tmp, true);
				}

				f_files = Directory.GetFiles(folder).GetEnumerator();
				while (f_files.MoveNext())
				{
				
					tmp = f_files.Current.ToString();
					File.SetAttributes(tmp, FileAttributes.Normal);
					File.Delete(tmp);
				}
		    
			}

			catch(Exception e)
			{
				MessageBox.Show(e.ToString(),".: Clear_Folder :.",MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// For each ";"-separated path under [Patch], taken relative to P_new_cd, that has a ".org"
		/// twin, the current file is parked under tmp and the ".org" file takes its name. For
		/// example, entry A\b.x with A\b.x.org present: b.x moves to tmp\A\b.x and b.x.org becomes
		/// b.x. Afterwards svcpack.inf is renamed to ".off".
		/// </summary>
		public void Cover_Patch()
		{
			string dirtmp, fileorgina, filepath, svcpack_inf_file;
			IEnumerator myEnumerator;
			char[] c_a = null;
			c_a = ";".ToCharArray();

			svcpack_inf_file = P_svcpack_inf;
			// Split keeps empty pieces for leading, trailing or doubled ";", which the loop skips.
			myEnumerator = cd_settings.Get("[Patch]").Split(c_a).GetEnumerator();

			try
			{
				while(myEnumerator.MoveNext())
				{
					filepath = myEnumerator.Current.ToString();
					if(filepath.Length == 0 )
					{
						continue ;
					}

					fileorgina = P_new_cd + "\\" + filepath;
					// "tmp" is relative, so it resolves against the current working directory, not
					// the disc.
					dirtmp = "tmp" + "\\" + filepath;
					// The parked copy keeps its path relative to the disc, so its folder under tmp
					// is made first.
					new FileInfo(dirtmp).Directory.Create();

					if( File.Exists(fileorgina + ".org"))
					{
						// The current file must leave before the ".org" file is moved onto its
						// name, because File.Move throws when the target exists. The same holds if
						// tmp already holds this entry.
						File.Move(fileorgina, dirtmp);
						File.Move(fileorgina + ".org", fileorgina);
					}

				}; //while(myEnumerator.MoveNext())
			    
				//svcpack.inf aenmdern
				if(File.Exists(svcpack_inf_file))
				{
					// Restore_Patch renames the ".off" file back.
					File.Move(svcpack_inf_file, svcpack_inf_file + ".off");
				}

			} //try


			catch(Exception e)
			{
				// An exception stops the remaining entries, and files already moved stay where
				// they are.
				MessageBox.Show(e.ToString(),".: Cover_Patch :.",MessageBoxButtons.OK, MessageBoxIcon.Error);
				return ;
			}
		}

		/// <summary>
		/// Undoes Cover_Patch for each entry whose parked copy is found under tmp. It then brings
		/// svcpack.inf back from ".off" and deletes tmp.
		/// </summary>
		public void Restore_Patch()
		{
			string dirtmp, fileorgina, filepath, svcpack_inf_file;
			IEnumerator myEnumerator;
			char[] c_a = null;
			c_a = ";".ToCharArray();

			myEnumerator = cd_settings.Get("[Patch]").Split(c_a).GetEnumerator();
			svcpack_inf_file = P_svcpack_inf;

			try
			{
				while(myEnumerator.MoveNext())
				{
					filepath = myEnumerator.Current.ToString();
					if(filepath.Length == 0 )
					{
						continue ;
					}

					fileorgina = P_new_cd + "\\" + filepath;
					dirtmp = "tmp";
					dirtmp = dirtmp + "\\" + filepath;

					if( File.Exists(dirtmp))
					{
						// The disc file is renamed to ".org" first so that its name is free for
						// the parked copy.
						File.Move(fileorgina, fileorgina + ".org");
						File.Move(dirtmp, fileorgina);
					}

				}; //while(myEnumerator.MoveNext())

				//svcpack.inf ndern
				if(File.Exists(svcpack_inf_file + ".off"))
				{
					File.Move(svcpack_inf_file + ".off", svcpack_inf_file);
				}

				if(Directory.Exists("tmp"))
				{
					// tmp is deleted only after every entry is handled. An exception earlier
					// leaves tmp and its parked copies in place for another call.
					Directory.Delete("tmp", true);
				}

			} //try


			catch(Exception e)
			{
				MessageBox.Show(e.ToString(),".: Restore_Patch :.",MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// Returns the whole file decoded with enc.
		/// </summary>
		public string ReadTextFileToEnd(string f, Encoding enc)
		{
			// Read the file as one string.
			StreamReader myReader;
			string enthalt;

			myReader = new StreamReader(f, enc);
			enthalt = myReader.ReadToEnd();
			myReader.Close();
			return enthalt;
		}
		
		/// <summary>
		/// Makes sure a reg.exe reaches $OEM$\$$\system32, or chooses the batch mode instead. If
		/// the target lacks it and the source has no reg.ex_ in P_cpu_dir, it extracts reg.exe from
		/// SUPPORT\TOOLS\support.cab with expand. Without the cab, it copies the running system's
		/// reg.exe.
		/// </summary>
		public void include_Reg_exe()
		{
			string oem_reg, oem_system32, support_cab, windir_reg;
			Process p;
            
			oem_reg = P_oem + "\\$$\\system32\\reg.exe";
			oem_system32 = P_oem + "\\$$\\system32";
			support_cab = P_new_cd + "\\SUPPORT\\TOOLS\\support.cab";
			windir_reg = Environment.SystemDirectory + "\\reg.exe";
			p = new Process();
			// "expand" is found through the search path and runs in a hidden window.
			p.StartInfo.FileName = "expand";
			p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

			if( File.Exists(oem_reg) == false)
			{//nicht in der Ziel-CD enthalten

				// A compressed reg.ex_ on the source counts as present, so the check further down
				// accepts it.
				if(File.Exists(P_cpu_dir + "\\reg.ex_"))
				{//reg.exe wird spter eingefaegt
				}
				else
				{//nicht in der Quell-CD enthalten

					MessageBox.Show(GetLocalisedString(language, "reg.ex_not_found"));

					if(File.Exists(support_cab))
					{//CD enthaelt support.cab
                    
						MessageBox.Show(GetLocalisedString(language, "found_support.cab_4_reg"));
						// The arguments are the quoted cab, the -F:reg.exe file filter and the
						// quoted target folder. Start_exe waits, so the check further down sees
						// the extracted file.
						Start_exe(p, "\"" + support_cab + "\" -F:reg.exe \""+ oem_system32 + "\"");

				        
					} //CD enthaelt support.cab
			
			
					else if(File.Exists(windir_reg))
					{//reg.exe im eigenem Windowsverzeichnis gefunden
				
						MessageBox.Show(GetLocalisedString(language, "founf_reg.exe_in_windir"));
				    
				    
						// File.Copy needs the target folder to exist; CreateDirectory also makes
						// missing parent folders.
						if(Directory.Exists(oem_system32) == false)
						{
							Directory.CreateDirectory(oem_system32);
						}
						File.Copy(windir_reg, oem_reg);
					} //reg.exe im eigenem Windowsverzeichnis gefunden
				} //nicht in der Quell-CD enthalten
			}//nicht in der Ziel-CD enthalten



			// RunOnceEx stays available only with a reg.exe on the target or a reg.ex_ on the
			// source; otherwise batch is checked and RunOnceEx disabled.
			if( File.Exists(oem_reg) || File.Exists(P_cpu_dir + "\\reg.ex_"))
			{// ja, es existiert eine reg.exe
				rB_done_soft_RunOnceEx.Enabled = true;
				rB_done_soft_RunOnceEx.Checked = true ;
			}
			else
			{
				MessageBox.Show(GetLocalisedString(language, "reg.ex_not_found_batch"));
				rB_done_soft_batch.Checked = true ;
				rB_done_soft_RunOnceEx.Enabled = false;
			}


		}
		
 		
 		/// <summary>
 		/// Returns the total byte length of all files in from and every folder below it,
 		/// recursively. An empty folder gives 0. For example, three files of 100 bytes plus a
 		/// subfolder holding one 50-byte file gives 350.
 		/// </summary>
 		public long calculate_size(DirectoryInfo from)
 		{
        
			IEnumerator myEnum = null;
			long tmp ;
			DirectoryInfo subdir ;

			tmp = 0;
        
			FileInfo file = null;
 			myEnum = from.GetFiles().GetEnumerator();
 			while(myEnum.MoveNext())
 			{
				file = (FileInfo) myEnum.Current;
 				tmp = tmp + file.Length;
 			}
 
			myEnum = from.GetDirectories().GetEnumerator();
 			while(myEnum.MoveNext())
 			{
				subdir = (DirectoryInfo) myEnum.Current;
 				tmp = tmp + calculate_size(subdir);
 			}
        
 			return tmp;
 		}

		/// <summary>
		/// Fills lV_done_lite_dir_remove with folder names relative to dir and their sizes in MB.
		/// First come the DirToRemove folders of the OS section in win_cfg, then every top-level
		/// folder not named in ProtectedDir. The form is disabled while sizes are summed.
		/// </summary>
		public void calculate_win_lite(string dir)
		{
			string tmp, t;
			string[] sa;
			int t_n, n, dir_lenght;
			long size;
			bool p;
			IEnumerator myEnumerator;
			string s;
			char[] c_a = null;

			try
			{
			
				if(dir.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
				{
					// With the trailing separator, dir_lenght covers the prefix, so
					// Substring(dir_lenght) gives the relative name. For example, "D:\CD" becomes
					// "D:\CD\" (6 chars) and "D:\CD\I386" yields "I386".
					dir = dir + Path.DirectorySeparatorChar;
				}


				c_a = ";".ToCharArray();
				p = false;
				t_n = 0;
				dir_lenght = dir.Length;

				// Thousands grouping and two decimals in the current culture; for example, 1572864
				// bytes / 1024 / 1024 = 1.5 shows as "1.50".
				s = "#,##0.00"; //formatierung -> Anzahl der Nachkommastellen
    
				Enabled = false;
				lV_done_lite_dir_remove.Items.Clear();

				//Nach Verzeichnissen suchen, die dem Endanwender bei der 
				//xp-lite CD-Installation zur Auswahl stehen sollen
				sa = win_cfg.Get("[" + l_windows_OS.Text + "]", "DirToRemove").Split(c_a);

				for(n = 0; n < sa.Length; n = n + 1)
				{
					tmp = dir + sa[n];
					// An empty piece would name the disc root itself.
					if(sa[n].Length == 0 || Directory.Exists(tmp) == false)
					{
						continue;
					}
        
				
					size = calculate_size(new DirectoryInfo(tmp));
					t = (size / 1024d / 1024d).ToString(s) ;
            
				    
					lV_done_lite_dir_remove.Items.Add(tmp.Substring(dir_lenght));
					// Items were cleared and Add appends, so t_n is the index of the row just
					// added, and its size goes into that row.
					lV_done_lite_dir_remove.Items[t_n].SubItems.Add(t);
				    
					t_n = t_n + 1;
				}


				//Nach eigenen Verzeichnisse suchen, die in den xp-lite CD geloescht werden
				//sollen
				sa = win_cfg.Get("[" + l_windows_OS.Text + "]", "ProtectedDir").Split(c_a);
				// An empty ProtectedDir still splits into one empty piece, which matches no folder
				// name, so every top-level folder is listed.
				if( sa.Length == 0)
				{
					return;
				}
				myEnumerator = Directory.GetDirectories(dir).GetEnumerator();
				while(myEnumerator.MoveNext())
				{
					tmp = myEnumerator.Current.ToString();
					p = false;
					for(n = 0; n < sa.Length; n = n + 1)
					{
						// The comparison of the relative folder name ignores case.
						if(string.Compare(tmp.Substring(dir_lenght), sa[n], true) == 0)
						{//gefunden, ist also eine "geschuetzte" Datei
							p = true;
							break;
						}
					}

				    
					if(p){ continue;}
					size = calculate_size(new DirectoryInfo(tmp));
					t = (size / 1024d / 1024d).ToString(s) ;
            
				    
					lV_done_lite_dir_remove.Items.Add(tmp.Substring(dir_lenght));
					lV_done_lite_dir_remove.Items[t_n].SubItems.Add(t);
				    
					t_n = t_n + 1;
				}
				
				// Enabled is restored here or in the catch block.
				Enabled = true;

			}
			catch(Exception e)
			{
				MessageBox.Show(e.ToString(),".: calculate_win_size :.",MessageBoxButtons.OK, MessageBoxIcon.Error);
				Enabled = true;
				return ;
			}

		}

		/// <summary>
		/// Stores the byte total of P_new_cd in cd_size and shows it in MB with two decimals.
		/// </summary>
		public void calculate_custom_size()
		{
			double l;
			string formated_l;
			cd_size = calculate_size(new DirectoryInfo(P_new_cd));
			// Double division keeps fractions; for example, 734003200 bytes gives 700.00.
			l = cd_size / 1024d / 1024d ; //  Mb  ($ 1 K = 0x400 )
			formated_l = l.ToString("#,##0.00") ;

			l_done_size_mb.Text = formated_l;
		}

		/// <summary>
		/// Removes every character of str that occurs in invalid. After a removal pos stays put,
		/// because the next character has shifted into it. For example, ("a:b:c", ":") gives "abc".
		/// </summary>
		public string ClearFrom(string str, string invalid)
		{
			int pos = 0;
			int pos_end = str.Length;

			while (pos < pos_end)
			{
				if (invalid.IndexOf(str[pos]) >= 0)
				{//ungltiges Zeichen gefunden 
					str = str.Remove(pos, 1);
					pos_end = str.Length;
				}
				else
				{
					++pos;
				} //end if
            
			} //while(pos != pos_end) {

			return str;
		}

		/// <summary>
		/// The reverse of ClearFrom: it keeps only characters found in valid. For example, ("page:
		/// 12\r\n", "1234567890") gives "12".
		/// </summary>
		public string CheckFor(string str, string valid)
		{
			int pos = 0;
			int pos_end = str.Length;

			while (pos < pos_end)
			{
				if (valid.IndexOf(str[pos]) < 0)
				{//ungltiges Zeichen gefunden 
					str = str.Remove(pos, 1);
					pos_end = str.Length;
				}
				else
				{
					++pos;
				} //end if
			} //while(pos != pos_end) {

			return str;
		}

		/// <summary>
		/// Reads the product and localization from prodspec.ini and the driver version and service
		/// pack from dosnet.inf in P_cpu_dir into the four labels. On an exception it shows the
		/// error and returns false.
		/// </summary>
		public bool ReadWindowsInfo()
		{
			string prodspec_ini, dosnet_dir;
			WinNT_sif prodspec_sif;
			bool tmp;

			try
			{

				//Language informaion (Language, OS and servicepack) finden, in Feldern liste_sprache, 
				//liste_OS, liste_sp anzeigen. Name des Treibers anzeigen im Feld P_cpu_dir_driv finden
				//und in l_treiber_cpu anzeigen
			
				prodspec_ini = P_cpu_dir + "\\prodspec.ini";
				dosnet_dir = P_cpu_dir + "\\dosnet.inf";
				prodspec_sif = new WinNT_sif(Encoding.Default);

				// The labels are blanked first, so a failure part way leaves only the values
				// already read.
				l_windows_driver.Text = "";
				l_windows_sp.Text = "";
				l_windows_OS.Text = "";
				l_windows_language.Text = "";
			
				prodspec_sif.read_file(prodspec_ini, true);
				l_windows_OS.Text = prodspec_sif.Get("[Product Specification]", "Product");
				l_windows_language.Text = prodspec_sif.Get("[Product Specification]", "Localization");

				// The shared dosnet_inf is cleared before and after reading, so it holds no data
				// when the method ends.
				dosnet_inf.clear();
				dosnet_inf.read_file(dosnet_dir, false);
				l_windows_driver.Text = dosnet_inf.Get("[Version]", "DriverVer");
				l_windows_sp.Text = dosnet_inf.Get("[Miscellaneous]", "ServicePack");

				dosnet_inf.clear();
				prodspec_sif.clear();

				tmp = true;

			} //try
			catch(Exception e)
			{
				MessageBox.Show(e.ToString(),".: ReadWindowsInfo :.",MessageBoxButtons.OK, MessageBoxIcon.Error);
				tmp = false;
			}

			return tmp;
		}

		/// <summary>
		/// Accepts CPU only if it holds both prodspec.ini and dosnet.inf; otherwise it returns
		/// false and changes nothing. On success it becomes P_cpu_dir, the form is reloaded from
		/// its setup files and the work tabs are disabled until the target step.
		/// </summary>
		public bool ReadWindowsInfo(string CPU)
		{
			string prodspec_ini, dosnet_dir, winnt_sif_dir;
			bool tmp;

			try
			{

				//bertprfen, ob fr die Sprache ein Ordner vorhanden ist
				prodspec_ini = CPU + "\\prodspec.ini";
				dosnet_dir = CPU + "\\dosnet.inf";
        
				if(File.Exists(prodspec_ini) == false || File.Exists(dosnet_dir) == false)
				{//Sprache-Ordner ist nicht vorhanden, enthaelt keine Windows-Informationen oder nicht der ganze Inhalt
					return false;
				}
				// This must come before the parameterless ReadWindowsInfo, which builds its paths
				// from P_cpu_dir.
				P_cpu_dir = CPU ;

				Enabled = false;
				Cursor = Cursors.WaitCursor;

				tP_quell_cd.Enabled = false;

				// Its result is ignored; it reports its own errors and leaves blank labels.
				ReadWindowsInfo();

				tP_quell_cd.Enabled = true;
			
				// These tabs stay disabled until b_quelle_direkt_bearbeiten_Click enables them
				// again, while gB_ziel is opened below.
				gB_SP.Enabled = false;
				tP_done.Enabled = false;
				tP_hotfixes.Enabled = false;
				tP_winnt_sif.Enabled = false;
				tP_users.Enabled = false;
				tP_treiber.Enabled = false;
				tP_soft.Enabled = false;
				tP_patch.Enabled = false;
				hotfixes_changed = false;

				rB_done_all_in_one.Checked = true ;

				CheckWinCFG();

				gB_ziel.Enabled = true;
				
				
				//winnt.sif einlesen
				winnt_sif_dir = P_cpu_dir + "\\WINNT.SIF";
				winsif.clear();
				if(File.Exists(winnt_sif_dir))
				{
					winsif.read_file(winnt_sif_dir, true);
				}

				//SETTINGS.TXT einlesen
				winnt_sif_dir = l_quelle.Text + "\\SETTINGS.TXT";
				cd_settings.clear();
				if(File.Exists(winnt_sif_dir))
				{
					cd_settings.read_file(winnt_sif_dir, true);
				}

				//svcpack.inf einlesen
				winnt_sif_dir = P_cpu_dir + "\\svcpack.inf";
				svcpack_inf.clear();
				if(File.Exists(winnt_sif_dir))
				{
					svcpack_inf.read_file(winnt_sif_dir, true);
				}

				//TXTSETUP.SIF einlesen
				winnt_sif_dir = P_cpu_dir + "\\TXTSETUP.SIF";
				txtsetup_sif.clear();
				if(File.Exists(winnt_sif_dir))
				{
					txtsetup_sif.read_file(winnt_sif_dir, false);
				}

				// FillForm must run before the clears below, which empty the loaded data.
				FillForm();
				
				// svcpack_inf is not cleared here; b_quelle_direkt_bearbeiten_Click reads
				// CatalogSubDir from it later.
				dosnet_inf.clear();
				winsif.clear();
				cd_settings.clear();
				txtsetup_sif.clear();
				
				Enabled = true;
				Cursor = Cursors.Default ;
				tmp = true;
			} //try
			catch(Exception e)
			{
				MessageBox.Show(e.ToString(),".: ReadWindowsInfo :.",MessageBoxButtons.OK, MessageBoxIcon.Error);
				Enabled = true;
				Cursor = Cursors.Default ;
				
				tP_quell_cd.Enabled = true;

				tmp = false;
			}

			return tmp;
		}


		/// <summary>
		/// Makes sure win_cfg has cdLabel.&lt;language&gt; and localgroup.&lt;language&gt; in the
		/// section named after the OS. If either is empty, the keys are stored empty, and the user
		/// may run the update or fill in a dialog. On OK the values are written back.
		/// </summary>
		public void CheckWinCFG()
		{
			string l;
			string labelname, prodspec_ini;
			wincfg wincfg_formu;
			string str_tmp;
			Process p;
			IEnumerator myEnumerator;
			StreamReader f;
			string s;
			char[] c_a = null;
			WinNT_sif oldsif;
			string clgrp;
			c_a = "*".ToCharArray();

			s = "[" + l_windows_OS.Text + "]";
			prodspec_ini = System.Environment.SystemDirectory + "\\prodspec.ini";
			l = l_windows_language.Text;
			labelname = win_cfg.Get(s, "cdLabel." + l);
			str_tmp = win_cfg.Get(s, "localgroup." + l);

			if(labelname.Length == 0)
			{//kein winnt.cfg
				win_cfg.Add(s, "cdLabel." + l, false, "",true,true);
			}
			if(str_tmp.Length == 0)
			{//kein winnt.cfg
				win_cfg.Add(s, "localgroup." + l, false, "",true,true);
			}

			if(labelname.Length == 0 || str_tmp.Length == 0)
			{
				win_cfg.write_file();

				// Yes runs the update handler and checks again recursively. It returns at once if
				// the keys are now filled and asks again if not.
				if(MessageBox.Show(GetLocalisedString(language, "unknow_win_update"),l_windows_OS.Text + ", " + l, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					b_about_update_Click(b_about_update, null);
					CheckWinCFG();
					return ;
				}

				wincfg_formu = new wincfg(language, l_windows_OS.Text + ", " + l);
		
				//ist schon Label.x in der winnt.cfg vorhanden, diese anzeigen
				if(labelname.Length != 0)
				{
					wincfg_formu.tB_label.Text = labelname;
				}

				if(File.Exists(prodspec_ini))
				{
					oldsif = new WinNT_sif(Encoding.Default);
					oldsif.read_file(prodspec_ini, true);

					// The host's local groups are offered only when its prodspec.ini names the
					// same product and localization, ignoring case.
					if(string.Compare(oldsif.Get("[Product Specification]", "Product"), l_windows_OS.Text, true) == 0
						&& string.Compare(oldsif.Get("[Product Specification]", "Localization"), l, true) == 0)
					{
						p = new Process();
						p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						p.StartInfo.FileName = "cmd.exe";

						// cmd writes the output to files in the working directory; Start_exe
						// waits, so the files are complete before they are read.
						Start_exe(p, "/c net localgroup>localkonten.txt");
						Start_exe(p, "/c chcp>codepage.txt");

						str_tmp = ReadTextFileToEnd("codepage.txt", Encoding.ASCII);
						// Only the digits of the chcp output are kept and parsed as a code page,
						// so the group list is decoded in the console's encoding.
						str_tmp = CheckFor(str_tmp, "1234567890");
						if(File.Exists("localkonten.txt"))
						{
							f = new StreamReader("localkonten.txt", Encoding.GetEncoding(Int32.Parse(str_tmp)));
							while(true)
							{

								str_tmp = f.ReadLine();
								if(str_tmp == null)
								{
									break;//end of stream erreicht
								}

								// Only lines starting with "*" carry group names. Each line is
								// split on "*" and its trimmed, non-empty pieces are added, so
								// "*Users" gives "Users".
								if(!str_tmp.StartsWith("*"))
								{
									continue;
								}

								string[] sa = str_tmp.Split(c_a);
								for(int i = 0; i < sa.Length; i = i + 1)
								{
									if(sa[i].Trim().Length != 0)
									{
										wincfg_formu.lB_localgroup.Items.Add(sa[i].Trim());
									}
								}
							}

							f.Close();
							wincfg_formu.tB_label_TextChanged(null, null);
						}
					}
				} //if(File.Exists(prodspec_ini)) {...}

				if(wincfg_formu.ShowDialog() == DialogResult.OK)
				{


					//wincfg neu schreiben
					myEnumerator = wincfg_formu.lB_localgroup.Items.GetEnumerator();
					clgrp = "";
					labelname = wincfg_formu.tB_label.Text;

					// The groups are joined with ";" and no trailing separator: A and B give
					// "A;B", and an empty list gives "".
					while(myEnumerator.MoveNext())
					{
						if(clgrp.Length != 0) {clgrp = clgrp + ";";}
						clgrp = clgrp + myEnumerator.Current.ToString();
					}

					win_cfg.Add(s, "cdLabel." + l, false, labelname, true, true);
					win_cfg.Add(s, "localgroup." + l, false, clgrp, true, true);
					win_cfg.write_file();

					if(MessageBox.Show(GetLocalisedString(language, "send_win.cfg_to_autor"), win_cfg.Path_to_WinNT_sif, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						// The shell opens the mailto link with the address shown in lL_about_mail.
						Process.Start("mailto:" + lL_about_mail.Text);
					}
				}

			}

		}

		/// <summary>
		/// Goes through lB_soft up to its first empty entry. Each program folder missing under
		/// P_software is copied from Software\&lt;name&gt; on the source, asking for the next disc
		/// until it appears or the user cancels.
		/// </summary>
		public void CheckSoft()
		{     
			IEnumerator myEnumerator;
			string cddir, hddir;
			Kopieren copy;

			myEnumerator = lB_soft.Items.GetEnumerator();

			while(myEnumerator.MoveNext())
			{
				if(myEnumerator.Current.ToString().Length == 0)
				{
					//es folgen die Software-Verzeichnisse Home, Office und Edutainment
					break;
				}

				hddir = P_software + "\\" + myEnumerator.Current.ToString();
				cddir = l_quelle.Text + "\\Software\\" + myEnumerator.Current.ToString();
				if(Directory.Exists(hddir) == false)
				{
					// Retry checks again; Cancel leaves the loop, and the entry is skipped if the
					// folder is still absent.
					while(Directory.Exists(cddir) == false)
					{
						if(MessageBox.Show(string.Format(GetLocalisedString(language, "insert_next_disk_with"), myEnumerator.Current.ToString()), cddir, MessageBoxButtons.RetryCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
						{
							break;
						}
					}
					if(Directory.Exists(cddir))
					{
						// Xcopy closes its window, so each copy gets a new one.
						copy = new Kopieren(language);
						copy.Xcopy(cddir, hddir);
					}
				}
			} //while(myEnumerator.MoveNext()) {...}
		}

		/// <summary>
		/// Looks up key n in the [Strings] section of the language file l and turns \", \n and \r
		/// escapes into real characters. For example, a stored \\n becomes "\0n", then a literal
		/// backslash plus n, not a newline.
		/// </summary>
		public string GetLocalisedString(WinNT_sif l, string n)
		{
			string tmp ;
			tmp = l.Get("[Strings]", n);
			// "\\" is parked as "\0" until the other escapes are replaced, so its backslash
			// starts no "\n" or "\r".
			tmp = tmp.Replace("\\\\", "\0");
			tmp = tmp.Replace("\\\"", "\"");
			tmp = tmp.Replace("\\n", "\n");
			tmp = tmp.Replace("\\r", "\r");
			tmp = tmp.Replace("\0", "\\");
			return tmp;
		}

		/// <summary>
		/// Adds the bare name of each file in the "lang" folder under the working directory to
		/// cB_sprache, and selects the one equal to curlang, ignoring case. n equals the index of
		/// the item just added only while cB_sprache started empty. An empty curlang selects the
		/// first entry.
		/// </summary>
		public void FillWithLangFiles(string curlang)
		{	
			IEnumerator myEnumerator;
			string l ;
			int n ;
			n=0;

			myEnumerator = Directory.GetFiles("lang").GetEnumerator();
			while (myEnumerator.MoveNext())
			{
				l = myEnumerator.Current.ToString();
				// LastIndexOf gives -1 when there is no separator, so +1 keeps the whole string.
				l = l.Substring(l.LastIndexOf(Path.DirectorySeparatorChar) + 1);
				cB_sprache.Items.Add(l);
				if( string.Compare(l, curlang, true) == 0 )
				{
					cB_sprache.SelectedIndex = n;
				}
				
				n = n +1;
			}

			if(curlang.Length == 0)
			{
				cB_sprache.SelectedIndex = 0;
			}

			return;
		}
		#endregion Methoden

		#region userbezogene Aktionen
		/// <summary>
		/// Both password boxes are usable only while rB_admin_pass is checked, and focus goes to
		/// the first one.
		/// </summary>
		private void rB_admin_pass_kein_CheckedChanged(object sender, EventArgs e)
		{
			tB_admin_pass.Enabled = rB_admin_pass.Checked;
			tB_admin_pass_2.Enabled = rB_admin_pass.Checked;
			
			if(rB_admin_pass.Checked)
			{
				tB_admin_pass.Focus();
			}

		}

		/// <summary>
		/// The folder box is usable only when the default folder is not chosen.
		/// </summary>
		private void rB_user_ordner_def_CheckedChanged(object sender, EventArgs e)
		{
			if(rB_user_ordner_def.Checked)
			{
				tB_user_ordner.Enabled = false;
			}
			else
			{
				tB_user_ordner.Enabled = true;
				tB_user_ordner.Focus();
			}


		}

		/// <summary>
		/// The autologin choice is usable only while the no-autologin box is unchecked.
		/// </summary>
		private void chck_kein_autologin_CheckedChanged(object sender, EventArgs e)
		{
			if(chck_kein_autologin.Checked)
			{
				cB_autologin.Enabled = false;
			}
			else
			{
				cB_autologin.Enabled = true;
				cB_autologin.Focus();
			}

		}

		#endregion userbezogene Aktionen

		#region Aktionen auf der Form
		///////////////////////////
		// Quellcode einlesen
		///////////////////////////

		private void b_quelle_Click(object sender, System.EventArgs e)
		{
			// Asks for the source folder and tries each direct subfolder with
			// ReadWindowsInfo(CPU), stopping at the first one accepted.
			FolderBrowserDialog fd_dialog = null;
			IEnumerator myEnum = null;
			fd_dialog = new FolderBrowserDialog();
			fd_dialog.SelectedPath = l_quelle.Text;
			fd_dialog.Description = GetLocalisedString(language, "select_win_diskdir");

			if( fd_dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			l_quelle.Text = fd_dialog.SelectedPath;

			myEnum = Directory.GetDirectories(l_quelle.Text).GetEnumerator();
			while(myEnum.MoveNext())
			{
				if(ReadWindowsInfo(myEnum.Current.ToString()) != false)
				{
					return;
				}
			}
			MessageBox.Show(GetLocalisedString(language, "win_not_found"), l_quelle.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			// With no Windows folder found, the dialog opens again recursively until a folder is
			// accepted or the user cancels.
			b_quelle_Click(sender, e);
		}


		///////////////////////////////
		//Quelcode ohne Einlesen bearbeiten  
		///////////////////////////////

		private void b_quelle_direkt_bearbeiten_Click(object sender, System.EventArgs e)
		{

			// The source is edited in place, so target and source become the same folder. All OEM,
			// driver and setup paths are derived from it and from P_cpu_dir.
			P_new_cd = l_quelle.Text;
			l_ziel.Text = l_quelle.Text;
			P_software = P_new_cd + "\\Software";
			P_oem = P_new_cd + "\\$OEM$";
			winsif.Path_to_WinNT_sif = P_cpu_dir + "\\winnt.sif";
			cd_settings.Path_to_WinNT_sif = P_new_cd + "\\settings.txt";

			P_autologin_reg = P_oem + "\\$$\\system32\\autologin.reg";
			P_konten_cmd = P_oem + "\\$$\\system32\\konten.cmd";
			P_RunOnceEx_cmd = P_oem + "\\$$\\system32\\RunOnceEx.cmd";
			P_treiber = P_oem + "\\$1\\Drivers";
			P_svcpack_inf = P_cpu_dir + "\\svcpack.inf";
			P_dosnet_inf = P_cpu_dir + "\\dosnet.inf";
			// FindFile starts in the working directory and may show folder dialogs until the boot
			// image named in win_cfg is found.
			P_xpboot_img = FindFile(Environment.CurrentDirectory, win_cfg.Get("[" + l_windows_OS.Text + "]", "bootloader"));
        
			Cursor = Cursors.WaitCursor;

			// If the attributes cannot be reset, the method stops here; the paths above are
			// already set.
			if(new Kopieren(language).SetAttrebutes(P_new_cd) == false)
			{
				Cursor = Cursors.Default;
				return;
			}
			Cursor = Cursors.Default;

			// A CatalogSubDir of "\A" is appended to P_new_cd as it is, "A" gets a separator
			// first, and an empty value falls back to P_cpu_dir\hotfixes.
			P_hotfixes = svcpack_inf.Get("[SetupData]", "CatalogSubDir");
			if(P_hotfixes.Length != 0)
			{
				if(P_hotfixes.StartsWith("\\"))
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

			if(Directory.Exists(P_hotfixes) == false)
			{
				Directory.CreateDirectory(P_hotfixes);
			}

			// include_Reg_exe needs P_oem, P_new_cd and P_cpu_dir, which are set above.
			include_Reg_exe();

			calculate_custom_size();
			calculate_win_lite(l_quelle.Text);
        
			// This mirrors ReadWindowsInfo(CPU): the target box closes and the work tabs open.
			gB_ziel.Enabled = false;

			gB_SP.Enabled = true;
			tP_done.Enabled = true;
			tP_hotfixes.Enabled = true;
			tP_winnt_sif.Enabled = true;
			tP_users.Enabled = true;
			tP_treiber.Enabled = true;
			tP_soft.Enabled = true;
			tP_patch.Enabled = true;

		} //private void b_quelle_direkt_bearbeiten_Click(object sender, System.EventArgs e) {

		#endregion Aktionen auf der Form
				
	} //public class Form1
} //namespace Creator
