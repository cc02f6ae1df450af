// Writes the game's "sjis" data file: Shift-JIS code -> Unicode, hex pairs (see sjis_tbl_set),
// from the Shift-JIS code page (932) that .NET serves. Run: dotnet run --project tools/SjisTable -- src/Data/sjis
using System;
using System.IO;
using System.Text;

class Program
{
	static void Main(string[] args)
	{
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		Encoding sjis = Encoding.GetEncoding(932, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
		var sb = new StringBuilder();
		for (int c = 0; c < 0x10000; c++)
		{
			byte[] bytes = c < 0x100 ? new[] { (byte)c } : new[] { (byte)(c >> 8), (byte)c };
			bool lead = (c >> 8 >= 0x81 && c >> 8 <= 0x9F) || (c >> 8 >= 0xE0 && c >> 8 <= 0xFC);
			if (c >= 0x100 && !lead) continue;
			if (c < 0x100 && ((c >= 0x80 && c <= 0xA0) || c >= 0xE0)) continue;
			string s;
			try { s = sjis.GetString(bytes); } catch (DecoderFallbackException) { continue; }
			if (s.Length != 1) continue;
			sb.Append(c.ToString("X")).Append('\t').Append(((int)s[0]).ToString("X")).Append('\n');
		}
		File.WriteAllText(args[0], sb.ToString());
	}
}
