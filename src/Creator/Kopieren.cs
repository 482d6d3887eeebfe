/*
 * Shows a small always-on-top progress window while a directory tree is either copied or has its
 * attributes reset to Normal. Xcopy and SetAttrebutes each fill the labels and show the form. They
 * then walk the tree with calculate_size to total the bytes in tocopy, and run the recursive copy
 * or setAttr, which add each file's length to done and move the bar by done as a share of tocopy.
 * Each entry point closes the form before returning its result.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using static Creator.Module;

namespace Creator
{
	/// <summary>
	/// Zusammenfassung für Kopieren.
	/// </summary>
	public partial class Kopieren : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label l_1;
		private System.Windows.Forms.Label l_vom;
		private System.Windows.Forms.Label l_2;
		private System.Windows.Forms.Label l_nach;
		private System.Windows.Forms.ProgressBar pB_progress;
		/// <summary>
		/// Erforderliche Designvariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Total bytes of all files under the source tree, summed by calculate_size; set to zero
		/// only by the constructor, and only ever added to.
		/// </summary>
		private long tocopy;
		/// <summary>
		/// Bytes handled so far; copy and setAttr add each file's length, and done*100/tocopy gives
		/// the bar value.
		/// </summary>
		private long done;
		/// <summary>
		/// Language table whose [kopieren] section supplies the window title in SetAttrebutes.
		/// </summary>
		private WinNT_sif lang;


		public Kopieren( WinNT_sif l )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.tocopy = 0;
			this.done = 0;

			SetLabel( this, l );
			this.lang = l;
		}

		/// <summary>
		/// Bereinigung aller verwendeten Ressourcen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.l_1 = new System.Windows.Forms.Label();
			this.l_vom = new System.Windows.Forms.Label();
			this.l_2 = new System.Windows.Forms.Label();
			this.l_nach = new System.Windows.Forms.Label();
			this.pB_progress = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// l_1
			// 
			this.l_1.Location = new System.Drawing.Point(8, 8);
			this.l_1.Name = "l_1";
			this.l_1.Size = new System.Drawing.Size(40, 16);
			this.l_1.TabIndex = 0;
			this.l_1.Text = "Von:";
			// 
			// l_vom
			// 
			this.l_vom.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.l_vom.Location = new System.Drawing.Point(56, 8);
			this.l_vom.Name = "l_vom";
			this.l_vom.Size = new System.Drawing.Size(410, 16);
			this.l_vom.TabIndex = 1;
			// 
			// l_2
			// 
			this.l_2.Location = new System.Drawing.Point(8, 24);
			this.l_2.Name = "l_2";
			this.l_2.Size = new System.Drawing.Size(40, 16);
			this.l_2.TabIndex = 2;
			this.l_2.Text = "Nach:";
			// 
			// l_nach
			// 
			this.l_nach.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.l_nach.Location = new System.Drawing.Point(56, 24);
			this.l_nach.Name = "l_nach";
			this.l_nach.Size = new System.Drawing.Size(410, 16);
			this.l_nach.TabIndex = 3;
			// 
			// pB_progress
			// 
			this.pB_progress.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.pB_progress.Location = new System.Drawing.Point(8, 40);
			this.pB_progress.Name = "pB_progress";
			this.pB_progress.Size = new System.Drawing.Size(458, 16);
			this.pB_progress.TabIndex = 4;
			// 
			// Kopieren
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(474, 62);
			this.ControlBox = false;
			this.Controls.Add(this.pB_progress);
			this.Controls.Add(this.l_nach);
			this.Controls.Add(this.l_2);
			this.Controls.Add(this.l_vom);
			this.Controls.Add(this.l_1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Kopieren";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Kopiere...";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion

		public bool Xcopy(string from, string to)
		{
			System.IO.DirectoryInfo df = null;
			System.IO.DirectoryInfo dt = null;

			df = new System.IO.DirectoryInfo( from );
			dt = new System.IO.DirectoryInfo( to );

			//Optische Darstellung
			this.l_vom.Text = from;
			this.l_nach.Text = to;

			// The form is shown modeless before the size walk, so the labels are visible while the
			// work runs on this same thread.
			this.Show();
			
			// A missing or unreadable source ends the copy here, as a failed copy does.
			try
			{
				calculate_size( df );
			}
			catch (Exception ERRORMESSAGE)
			{
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: Xcopy :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				this.Close();
				return false;
			}

			// Repaints the labels now, since the copy that follows runs synchronously and keeps
			// the message loop from painting.
			this.Update();
			
			// copy shows its own error message, so here a false result only closes the form.
			if(!copy( df, dt ))
			{
				this.Close();
				return false;
			}
			else
			{
				this.Close();
				return true;
			}

			
		}

		public bool SetAttrebutes( string from )
		{
			System.IO.DirectoryInfo df = null;
			df = new System.IO.DirectoryInfo( from );

			//Massage
			this.l_vom.Text = from;
			// Only the source path matters when resetting attributes, so the target label and its
			// caption are blanked.
			this.l_nach.Text = "";
			this.l_2.Text = "";

			// Title comes from the language table; Get returns an empty string if the key is
			// missing.
			this.Text = this.lang.Get( "[kopieren]", "remove_write_protect" );

			this.Show();
			try
			{
				calculate_size( df );
			}
			catch (Exception ERRORMESSAGE)
			{
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: SetAttrebutes :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				this.Close();
				return false;
			}
			if(!setAttr( df ))
			{
				this.Close();
				return false;
			}
			else
			{
				this.Close();
				return true;
			}
		}
	
		/// <summary>
		/// Adds the length of every file in the tree to tocopy, depth first, so the percentage in
		/// copy and setAttr has a total to divide by. Exceptions from a missing or unreadable
		/// directory are left to the caller.
		/// </summary>
		public void calculate_size( System.IO.DirectoryInfo from )
		{
			IEnumerator ienum = null;
			System.IO.DirectoryInfo d = null;
			System.IO.FileInfo f = null;

			ienum = from.GetFiles().GetEnumerator();
			while(ienum.MoveNext())
			{
				f = (System.IO.FileInfo) ienum.Current;
				this.tocopy += f.Length;
			}
		
			ienum = from.GetDirectories().GetEnumerator();
			while(ienum.MoveNext())
			{
				d = (System.IO.DirectoryInfo) ienum.Current;
				this.calculate_size( d );
			}
		}

		//copiert einen dir incl files
		public bool copy( System.IO.DirectoryInfo from, System.IO.DirectoryInfo to )
		{
			string FROM;
			string TO;
			
			IEnumerator ienum = null;
			System.IO.FileInfo f = null;

			System.IO.DirectoryInfo d = null;

			int prozent;

			try
			{
				// Creates the target folder on demand; Refresh reloads the object's cached state
				// after the creation.
				if(to.Exists != true)
				{
					to.Create();
					to.Refresh();
				}
			
				// Setting Normal clears read-only and other flags on the target folder.
				to.Attributes = System.IO.FileAttributes.Normal;
					
				FROM = from.FullName;
				// Trailing backslashes are cut so FROM matches the start of each child's FullName;
				// a root of C:\src\ becomes C:\src.
				while( FROM.EndsWith("\\"))
				{
					FROM = FROM.Substring(0, FROM.Length - 1);
				}

				ienum = from.GetFiles().GetEnumerator();

				while(ienum.MoveNext())
				{
					f = (System.IO.FileInfo) ienum.Current;
					TO = f.FullName;

					this.l_vom.Text = TO;
					// Maps the file to the target by swapping the source root for the target root:
					// with FROM C:\src\a and target D:\dst\a, C:\src\a\b.txt becomes
					// D:\dst\a\b.txt.
					TO = TO.Replace( FROM, to.FullName);
					this.l_nach.Text = TO;
				
					// Existing files are overwritten, and the copy's attributes are reset to
					// Normal so a read-only source does not leave a read-only copy.
					f.CopyTo(TO, true);
					System.IO.File.SetAttributes( TO, System.IO.FileAttributes.Normal );

					this.done += f.Length;
					// With tocopy 400 and done 100 this gives 25; an empty tree (tocopy 0) shows
					// 100 instead of dividing by zero. The bar is repainted only when the whole
					// percent changes.
					prozent = this.tocopy > 0 ? (int)((this.done * 100) / this.tocopy) : 100;
					if(this.pB_progress.Value != prozent)
					{
						this.pB_progress.Value = prozent;
						this.Refresh();
					}
				}
			
				ienum = from.GetDirectories().GetEnumerator();
				while(ienum.MoveNext())
				{
					d = (System.IO.DirectoryInfo )ienum.Current;
					TO = d.FullName;

					// Subfolders are mapped the same way and copied recursively, which also
					// creates them.
					TO = TO.Replace( FROM, to.FullName);
					// A failure below fails this copy too.
					if(!this.copy( d, new System.IO.DirectoryInfo(TO)))
					{
						return false;
					}
				}
				return true;

			}
			catch (Exception ERRORMESSAGE)
			{
				// The message appears once, at the level where the exception happened; the levels
				// above only see false.
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: Xcopy :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}


		/// <summary>
		/// Same walk as copy, but only sets every folder and file to Normal, advancing the same
		/// progress counters; the first failure returns false through every level.
		/// </summary>
		public bool setAttr( System.IO.DirectoryInfo from )
		{
			IEnumerator ie = null;
			System.IO.FileInfo f;
			int prozent;

			System.IO.DirectoryInfo d = null;
			try
			{	
				from.Attributes = System.IO.FileAttributes.Normal;			
			
				ie = from.GetFiles().GetEnumerator();

				while(ie.MoveNext())
				{
					f = (System.IO.FileInfo) ie.Current;					
				
					f.Attributes = System.IO.FileAttributes.Normal;

					this.done += f.Length;
					prozent = this.tocopy > 0 ? (int)((this.done * 100) / this.tocopy) : 100;
					if(this.pB_progress.Value != prozent)
					{
						this.pB_progress.Value = prozent;
						this.Refresh();
					}
				}
			
				ie = from.GetDirectories().GetEnumerator();
				while(ie.MoveNext())
				{
					d = (System.IO.DirectoryInfo) ie.Current;					

					if(!this.setAttr( d ))
					{
						return false;
					}
				}

				return true;

			}
			catch (Exception ERRORMESSAGE)
			{
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: SetAttrebutes :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}	
	}
}
