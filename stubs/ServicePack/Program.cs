// Stand-in for the Windows service-pack installer and its update program (update.exe), not the
// real thing. It only does what the Creator checks: unpacking gives an update.exe, and the update
// raises ServicePack= in the disc's dosnet.inf by one.
using System;
using System.IO;
using System.Linq;
using System.Text;

static class Program
{
	static int Main(string[] args)
	{
		string x = Arg(args, "-X:"), s = Arg(args, "-S:");
		if (x != null && args.Any(a => a.Equals("-U", StringComparison.OrdinalIgnoreCase)))
		{
			// Unpack: <folder>\update\update.exe, as the Creator looks for it.
			Directory.CreateDirectory(x + "\\update");
			File.Copy(typeof(Program).Assembly.Location, x + "\\update\\update.exe", true);
			return 0;
		}
		if (s == null)
		{
			Console.Error.WriteLine("usage: ServicePack -U -X:<folder>  |  ServicePack -S:<disc>");
			return 2;
		}
		// The Windows folder is the subfolder of the disc holding prodspec.ini and dosnet.inf.
		string win = Directory.Exists(s) ? Directory.GetDirectories(s).FirstOrDefault(d =>
			File.Exists(Path.Combine(d, "prodspec.ini")) && File.Exists(Path.Combine(d, "dosnet.inf"))) : null;
		if (win == null)
		{
			Console.Error.WriteLine("dosnet.inf not found below " + s);
			return 1;
		}
		string f = Path.Combine(win, "dosnet.inf");
		Encoding enc = Encoding.GetEncoding(28591); // Latin-1 keeps every byte as it is
		string text = File.ReadAllText(f, enc), nl = text.Contains("\r\n") ? "\r\n" : "\n";
		var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
		int head = lines.FindIndex(l => l.Trim().Equals("[Miscellaneous]", StringComparison.OrdinalIgnoreCase));
		if (head < 0)
		{
			// Appended before the empty piece after a final line break, so the file still ends with one.
			int at = lines.Count > 0 && lines[lines.Count - 1].Length == 0 ? lines.Count - 1 : lines.Count;
			lines.InsertRange(at, new[] { "[Miscellaneous]", "ServicePack=1" });
		}
		else
		{
			int i = head + 1;
			while (i < lines.Count && !lines[i].TrimStart().StartsWith("[") && !IsSp(lines[i])) i++;
			if (i < lines.Count && IsSp(lines[i]))
			{
				int n;
				int.TryParse(lines[i].Substring(lines[i].IndexOf('=') + 1).Split(';')[0].Trim().Trim('"'), out n);
				lines[i] = "ServicePack=" + (n + 1);
			}
			else lines.Insert(head + 1, "ServicePack=1");
		}
		File.WriteAllText(f, string.Join(nl, lines), enc);
		return 0;
	}

	static bool IsSp(string l)
	{
		int e = l.IndexOf('=');
		return e > 0 && l.Substring(0, e).Trim().Equals("ServicePack", StringComparison.OrdinalIgnoreCase);
	}

	// Value of an argument such as -X:"C:\SP" or -X:/tmp/SP, without quotes.
	static string Arg(string[] args, string p)
	{
		string a = args.FirstOrDefault(v => v.StartsWith(p, StringComparison.OrdinalIgnoreCase));
		return a?.Substring(p.Length).Trim('"');
	}
}
