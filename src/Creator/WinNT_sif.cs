/*
 * Loads a text file of bracketed section headers and name=value lines into memory, lets callers
 * query and edit it, and writes it back. read_file strips comments with remove_comment and tracks
 * the current section. It passes each entry to Add, which finds the section by case-insensitive
 * name and either appends or, when change is true, overwrites an entry of the same name. Get,
 * GetMore, Delete and the Add overloads search alist_of_WinNT_sif_reg linearly. write_file emits
 * the header text in Name_, then each section with its entries, restoring quotes from the stored
 * flags.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace Creator
{
	/// <summary>
	/// Zusammenfassung für WinNT_sif.
	/// </summary>
	public class WinNT_sif
	{
		/// <summary>
		/// WinNT.sif parsen und in memory aufbauen
		/// </summary>
		public string Path_to_WinNT_sif;
		/// <summary>
		/// Text found before the first section header; write_file puts it at the top followed by a
		/// blank line. When several such lines exist, only the last one is kept.
		/// </summary>
		public string Name_;

		/// <summary>
		/// Encoding used for writing and as the fallback for reading; when reading, a byte order
		/// mark in the file takes precedence.
		/// </summary>
		public Encoding def;

		
		/// <summary>
		/// Characters used by remove_comment; read_file and write_file use a literal double quote
		/// instead of these fields.
		/// </summary>
		public char quota;
		public char semikolon;
		public char doppelkreuz;

		/// <summary>
		/// Sections in file order, each a WinNT_sif_reg holding its entries in file order.
		/// </summary>
		public ArrayList alist_of_WinNT_sif_reg;


		/// <summary>
		/// Cuts a line at the first ';' or '#' outside double quotes. Each quote toggles the inside
		/// state, so for a="x;y" ;c the first ';' is skipped and the result is a="x;y" plus a
		/// space, which read_file then trims. An unclosed quote keeps the rest of the line.
		/// </summary>
		public string remove_comment(string str)
		{
			bool inquota = false;
			int i = 0;

			while( i < str.Length )
			{
				if( str[i] == quota )
				{
					if( inquota == true )
						inquota = false;
					else
						inquota = true;
				}

				if( str[i] == semikolon || str[i] == doppelkreuz )
				{
					if( inquota == false )
					{
						return str.Substring(0,i);
					}
				}
				i++;
			}
			return str;
		}

		
		/// <summary>
		/// One section; Name holds the header including its brackets, since read_file stores the
		/// whole trimmed line.
		/// </summary>
		public class WinNT_sif_reg
		{
			public string Name;
			public ArrayList alist_of_Eintrag;

			/// <summary>
			/// Creates a section with a first entry, used when Add finds no matching section.
			/// </summary>
			public WinNT_sif_reg(string Reg_N, string N, bool NQ ,string W, bool WQ )
			{
				Name = Reg_N;
				alist_of_Eintrag = new ArrayList();
				alist_of_Eintrag.Add( new Eintrag( N, NQ, W, WQ ) );
			}

			public WinNT_sif_reg( string N )
			{
				Name = N;
				alist_of_Eintrag = new ArrayList();
			}

			public void Add( string N, bool NQ, string W, bool WQ )
			{
				alist_of_Eintrag.Add( new Eintrag( N, NQ, W, WQ ) );
			}

			
			/// <summary>
			/// One entry; the quote flags record whether the name or value was wrapped in double
			/// quotes, which are stored stripped.
			/// </summary>
			public class Eintrag
			{
				public string Name;
				public bool NameQuotas;
				public string Wert;
				public bool WertQuotas;

				public Eintrag( string N, bool NQ, string W, bool WQ)
				{
					Name = N;
					NameQuotas = NQ;						
					Wert = W;
					WertQuotas = WQ;

				}
			}
			
		}
		
		/// <summary>
		/// Reloads from Path_to_WinNT_sif, clearing first so entries are not added twice; errors
		/// appear in a message box rather than being thrown.
		/// </summary>
		public void read_file( bool change )
		{
			try
			{
				this.clear();
				this.read_file( this.Path_to_WinNT_sif, change );
			}
			catch (Exception ERRORMESSAGE)
			{
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: read_file :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Reads file f line by line and merges its entries into the current contents without
		/// clearing; a missing file is silently ignored.
		/// </summary>
		public void read_file( string f, bool change )
		{
			string name = null;
			string wert;
			bool wert_quotas;
			bool name_quotas = false;

			StreamReader sr = null;
			string reg = null;
			string[] r_a = null;
			IEnumerator ie;
			char[] c1 = null;
			char[] c2 = null;

			string daten = null;
			string zeile;
			StringReader strr;

			try  
			{
				if(File.Exists( f ))
				{	sr = new StreamReader( f, def, true, 4096 );
					reg = "";
					c1 = "\"".ToCharArray();
					c2 = "=".ToCharArray();

					daten = sr.ReadToEnd();
					strr = new StringReader(daten);
					sr.Close();

					while ((zeile = strr.ReadLine() ) != null)
					{	
						zeile = remove_comment( zeile );
						zeile = zeile.Trim();
						//Kommentar darf nicht leer sein
						if( zeile.StartsWith("[") == true && zeile.EndsWith("]") ==true )
						{
							// A bracketed line becomes the current section; its name keeps the
							// brackets, so lookups must pass "[kopieren]" and not "kopieren".
							reg = zeile;							
						}
						else if( reg.Length==0 && zeile.Length!=0 ) // kommentar ?
						{
							// Non-empty text before any section goes to the header; each such line
							// replaces the previous one.
							Name_ = zeile;
						}
						else 
						{
							// Splits at the first '=' only, so a value may itself contain '='; a
							// line without '=' gives a name with an empty value.
							r_a = zeile.Split( c2, 2 );
										
							ie = r_a.GetEnumerator();
							if( ie.MoveNext())
							{
								name = ie.Current.ToString();
								name = name.Trim();
								// Blank lines inside a section land here too, since splitting an
								// empty line yields one empty name.
								if( name.Length==0) // wenn kein Name gefunden wird continue an den nächsten Wert
									continue;

								// Surrounding quotes are removed and remembered: "abc" becomes abc
								// with the flag set, while a lone quote of length 1 is kept as is.
								if( name.Length > 1 && name.StartsWith("\"") == true && name.EndsWith("\"") == true )
								{	name_quotas = true;
									name = name.Substring(1, name.Length-2 );	
								}
								else
									name_quotas = false;
							}
							if( ie.MoveNext())
							{
								wert = ie.Current.ToString();
								wert = wert.Trim();
								if( wert.Length > 1 && wert.StartsWith("\"") == true && wert.EndsWith("\"") == true )
								{	wert_quotas = true;
									wert = wert.Substring(1, wert.Length-2 );
								}
								else
									wert_quotas = false;							
							}
							else
							{   
								wert = "";
								wert_quotas = false;
							}
							//Eintrag vollständig?
							this.Add( reg ,name, name_quotas, wert, wert_quotas, change);
						}
						
					}
					strr.Close();					
				}
			}
			catch (Exception ERRORMESSAGE)
			{
				if( sr != null ) sr.Close();
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: read_file :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}	

		//hole mehere Registry Werte
		public object[] GetMore( string reg, string name )
		{
			string tmp;
			IEnumerator ieb;
			IEnumerator ie = null;
			ArrayList al = null;
			
			// Collects the values of every entry with this name across all sections with this
			// name, both compared case-insensitively, in file order; the array is empty if none
			// match.
			ie = alist_of_WinNT_sif_reg.GetEnumerator();
			al = new ArrayList();

			while(ie.MoveNext())
			{				
				tmp = ((WinNT_sif_reg)ie.Current).Name;
				if( string.Compare( tmp, reg, true ) == 0)
				{	
					ieb = ((WinNT_sif_reg)ie.Current).alist_of_Eintrag.GetEnumerator();
					while(ieb.MoveNext())
					{
						tmp = ((WinNT_sif_reg.Eintrag)ieb.Current).Name;
											
						if( string.Compare( tmp, name, true ) == 0)
						{
							al.Add(((WinNT_sif_reg.Eintrag)ieb.Current).Wert);
						}
					}
				}
			}
			return al.ToArray();
			
		}

		
		/// <summary>
		/// Lists every section name joined with ';', such as [a];[b]; empty when there are no
		/// sections.
		/// </summary>
		public string Get()
		{
			string tmp = null;
			IEnumerator ie = null;

			tmp = "";
			ie = alist_of_WinNT_sif_reg.GetEnumerator();

			while(ie.MoveNext())
			{				
				if(tmp.Length != 0)
				{
					tmp = tmp + ";" + ((WinNT_sif_reg)ie.Current).Name;				
				}
				else
				{	
					tmp = ((WinNT_sif_reg)ie.Current).Name;
				}
			}

			return tmp;
		}


		/// <summary>
		/// Lists the entry names of the first section matching reg, joined with ';'; empty when no
		/// section matches or that section has no entries.
		/// </summary>
		public string Get( string reg )
		{
			string tmp = null;
			IEnumerator ieb;
			WinNT_sif_reg winsif;
			IEnumerator ie = null;
			
			tmp = "";
			ie = alist_of_WinNT_sif_reg.GetEnumerator();

			while(ie.MoveNext())
			{				
				winsif = (WinNT_sif_reg)ie.Current;

				if( string.Compare( winsif.Name, reg, true ) == 0)
				{	
					ieb = winsif.alist_of_Eintrag.GetEnumerator();
					while(ieb.MoveNext())
					{	
						if(tmp.Length != 0)
						{
							tmp = tmp + ";" + ((WinNT_sif_reg.Eintrag)ieb.Current).Name;					
						}
						else
						{
							tmp = ((WinNT_sif_reg.Eintrag)ieb.Current).Name;
						}
					}
					return tmp;

				}
			}
			return "";
		}

		
		/// <summary>
		/// Returns the first matching entry's value, searching each matching section in order; an
		/// empty string when not found, which looks the same as an empty value.
		/// </summary>
		public string Get( string reg, string name )
		{
			string tmp;
			IEnumerator ieb;
			IEnumerator ie = null;

			ie = alist_of_WinNT_sif_reg.GetEnumerator();

			while(ie.MoveNext())
			{				
				tmp = ((WinNT_sif_reg)ie.Current).Name;
				if( string.Compare( tmp, reg, true ) == 0)
				{	
					ieb = ((WinNT_sif_reg)ie.Current).alist_of_Eintrag.GetEnumerator();
					while(ieb.MoveNext())
					{
						tmp = ((WinNT_sif_reg.Eintrag)ieb.Current).Name;
											
						if( string.Compare( tmp, name, true ) == 0)
						{
							return ((WinNT_sif_reg.Eintrag)ieb.Current).Wert;
						}
					}
				}
			}
			return "";
		}

		
		public void clear()
		{
			this.alist_of_WinNT_sif_reg.Clear();
		}

		
		/// <summary>
		/// Removes the first entry named Name from each section matching Reg, both compared
		/// case-insensitively.
		/// </summary>
		public void Delete( string Reg, string Name )
		{
			IEnumerator ie = null;
			int n;
			IEnumerator ien = null;

			ie = alist_of_WinNT_sif_reg.GetEnumerator();
			n = 0;

			Reg = Reg.Trim();
			while(ie.MoveNext())
			{				
				if( string.Compare( ((WinNT_sif_reg)ie.Current).Name, Reg, true ) == 0)
				{	
					ien = ((WinNT_sif_reg)ie.Current).alist_of_Eintrag.GetEnumerator();
					while(ien.MoveNext())
					{
						if ( string.Compare( ((WinNT_sif_reg.Eintrag)ien.Current).Name, Name, true ) == 0)
						{
							((WinNT_sif_reg)ie.Current).alist_of_Eintrag.RemoveAt(n);
							// Leaving the inner loop right after RemoveAt keeps the changed list's
							// enumerator from being advanced, which would throw.
							break;
						}
						n++;
					}
				}
				
			}			
		}

		public void Delete( string Reg )
		{
			IEnumerator ie = null;
			int n;			

			ie = alist_of_WinNT_sif_reg.GetEnumerator();
			n = 0;

			Reg = Reg.Trim();
			while(ie.MoveNext())
			{				
				if( string.Compare( ((WinNT_sif_reg)ie.Current).Name, Reg, true ) == 0)
				{	
					
					// The break stops the section enumerator before it is moved on after the list
					// changed.
					this.alist_of_WinNT_sif_reg.RemoveAt(n);
					break;					
				}
				n++;
			}			
		}

		/// <summary>
		/// Stores f as the new path, so later write_file and read_file(bool) calls use it.
		/// </summary>
		public void write_file( string f )
		{
			this.Path_to_WinNT_sif = f;
			this.write_file();
		}

		public void write_file()
		{	
			WinNT_sif_reg.Eintrag wret;
			StreamWriter sw = null;
			int e;

			string NAME;
			string WERT;
			IEnumerator ieb;
			WinNT_sif_reg wr;
			IEnumerator ie = null;

			try
			{
				e = 0;
								
				// Without a path, as after the encoding-only constructor, nothing is written and
				// no error is shown.
				if(this.Path_to_WinNT_sif != null)
				{
					// false means the file is replaced, not appended to.
					sw = new StreamWriter( this.Path_to_WinNT_sif, false, def, 4096 );
				}
				else
				{	
					return;
				}

				//Schreibe Kommentar in die Datei
				if( this.Name_.Length != 0 )
				{
					sw.WriteLine( this.Name_ );
					sw.WriteLine();
				}


				//geht alle Reg durch und schreibt sie in die Datei
				ie = alist_of_WinNT_sif_reg.GetEnumerator();
				while(ie.MoveNext())
				{
					wr = (WinNT_sif_reg)ie.Current;
					
					// e marks that a section has been written, giving one blank line between
					// sections but none before the first.
					if( e != 0 ) sw.WriteLine("");
					e = 1;

					sw.WriteLine( wr.Name );
					
					ieb = wr.alist_of_Eintrag.GetEnumerator();
					while(ieb.MoveNext())
					{
						wret = (WinNT_sif_reg.Eintrag)ieb.Current;
						if( wret.NameQuotas == true)
						{										
							NAME = "\"" + wret.Name + "\"";
						}
						else
						{	
							NAME = wret.Name;
						}
						// An empty value is written as the bare name, so its quote flag is not
						// written out.
						if( wret.Wert.Length != 0 )
						{
							if( wret.WertQuotas == true)
							{	
								WERT = "\"" + wret.Wert + "\"";
							}
							else
							{							
								WERT = wret.Wert;
							}						
							sw.WriteLine( NAME + "=" + WERT );
						}
						else
						{
							sw.WriteLine( NAME );
						}
					}
				}
				sw.Close();
			}
			catch (Exception ERRORMESSAGE)
			{
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: write_file :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}


		/// <summary>
		/// Trims all three strings, then merges. A matching section gets the entry appended; with
		/// change set, the first entry of the same name instead has its value and both quote flags
		/// replaced. Without change, duplicates are kept and GetMore can return them together. A
		/// new section is created when none matches.
		/// </summary>
		public void Add( string Reg, string N, bool NQ ,string W, bool WQ, bool change )
		{
			WinNT_sif_reg wr;
			WinNT_sif_reg.Eintrag wret;
			IEnumerator ie;
			IEnumerator ieb = null;

			//Trim 
			Reg = Reg.Trim();
			N = N.Trim();
			W = W.Trim();			

			ieb = alist_of_WinNT_sif_reg.GetEnumerator();

			while(ieb.MoveNext())
			{				
				wr = (WinNT_sif_reg)ieb.Current;

				if( string.Compare( wr.Name, Reg, true ) == 0)
				{	
					//doppelter unterstehl
					if( change == true )
					{
						ie = wr.alist_of_Eintrag.GetEnumerator();
						while(ie.MoveNext())
						{
							wret = (WinNT_sif_reg.Eintrag)ie.Current;
							if( string.Compare( wret.Name, N, true ) == 0)
							{
								wret.NameQuotas = NQ;						
								wret.Wert = W;
								wret.WertQuotas = WQ;

								return;
							}
						}
					}					
					wr.alist_of_Eintrag.Add( new WinNT_sif_reg.Eintrag( N, NQ, W, WQ) );
					return;
				}
			}

			alist_of_WinNT_sif_reg.Add( new WinNT_sif_reg( Reg, N, NQ, W, WQ ) );
		}


		/// <summary>
		/// Same merge as the overload above, but an update replaces only the value and keeps the
		/// existing quote flags; new entries are unquoted.
		/// </summary>
		public void Add( string Reg, string N, string W , bool change)
		{
			WinNT_sif_reg wr;
			WinNT_sif_reg.Eintrag wret;
			IEnumerator ieb;
			IEnumerator ie = null;

			//Trim 
			Reg = Reg.Trim();
			N = N.Trim();
			W = W.Trim();

			
			ie = alist_of_WinNT_sif_reg.GetEnumerator();

			while(ie.MoveNext())
			{				
				wr = (WinNT_sif_reg)ie.Current;

				if( string.Compare( wr.Name, Reg, true ) == 0)
				{	
					//doppelter unterstehl
					if( change == true )
					{
						ieb = wr.alist_of_Eintrag.GetEnumerator();
						while(ieb.MoveNext())
						{
							wret = (WinNT_sif_reg.Eintrag)ieb.Current;
							if( string.Compare( wret.Name, N, true ) == 0)
							{					
								wret.Wert = W;						
								return;
							}
						}
					}					
					wr.alist_of_Eintrag.Add( new WinNT_sif_reg.Eintrag( N, false, W, false) );
					return;
				}
			}

			alist_of_WinNT_sif_reg.Add( new WinNT_sif_reg( Reg, N, false, W, false ) );

		}
		
		/// <summary>
		/// Adds an empty section unless one with this name already exists.
		/// </summary>
		public void Add( string Reg )
		{
			IEnumerator ie = null;

			ie = alist_of_WinNT_sif_reg.GetEnumerator();

			Reg = Reg.Trim();
			while(ie.MoveNext())
			{				
				if( string.Compare( ((WinNT_sif_reg)ie.Current).Name, Reg, true ) == 0)
				{						
					return;
				}
			}
			
			alist_of_WinNT_sif_reg.Add( new WinNT_sif_reg( Reg ) );
		}
		

		/// <summary>
		/// Builds an empty store with no path; write_file does nothing until a path is set through
		/// write_file(string).
		/// </summary>
		public WinNT_sif( Encoding enc )
		{					
			
			Name_= "";

			def = enc;
						
			quota = '"';
			doppelkreuz = '#';
			semikolon = ';';			
			
			alist_of_WinNT_sif_reg = new System.Collections.ArrayList();

		}

		public WinNT_sif( string P, Encoding enc )
		{	
			try
			{
				this.Path_to_WinNT_sif = P;
				this.def = enc;
			
				this.Name_= "";
			
				this.quota = '"';
				this.semikolon = ';';
				this.doppelkreuz = '#';

				this.alist_of_WinNT_sif_reg = new System.Collections.ArrayList();

				// A missing file is created empty; an existing one is read with change false,
				// keeping duplicate names as separate entries.
				if(!(File.Exists(this.Path_to_WinNT_sif)))
				{
					//datei wird erstellt
					File.Create( this.Path_to_WinNT_sif ).Close();
				}
				else
				{
					read_file( false );
				}			
			}
			catch (Exception ERRORMESSAGE)
			{
				MessageBox.Show(ERRORMESSAGE.ToString(), ".: WinNT_sif :.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}		
	}
}
