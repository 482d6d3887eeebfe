/*
 * Starts the program by running the message loop with Form1.
 */
namespace Creator
{
	using System;
	using System.Windows.Forms;

	public class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
