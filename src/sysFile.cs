/*
 * The game's file reader: whole files from the data folder that ships with the game
 * (UnityEngine.StandIn.Player.DataPath), found by their bare names, e.g. "sjis" or "set_014".
 */
using System;
using System.IO;

public static class sysFile
{
	// A missing or unreadable file gives null and size 0; callers test size, and
	// java_image_ptn_set_file would lose its image if this threw.
	public static byte[] fread_buff(string name, out int size)
	{
		size = 0;
		try
		{
			string path = Path.Combine(UnityEngine.StandIn.Player.DataPath, name);
			if (!File.Exists(path)) return null;
			byte[] buff = File.ReadAllBytes(path);
			size = buff.Length;
			return buff;
		}
		catch (Exception)
		{
			return null;
		}
	}
}
