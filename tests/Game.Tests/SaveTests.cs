using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.StandIn;
using Xunit;

// Starts the game as the example host does and reaches its private members; used by every *Tests file.
static class G
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public static Host Start(bool freshSave = false)
	{
		Player.Reset();
		string save = Path.Combine(AppContext.BaseDirectory, "save");
		if (freshSave && Directory.Exists(save)) Directory.Delete(save, true);
		Host host = new Host(TextWriter.Null);
		Player.Tick();
		return host;
	}

	// The overload whose parameters take the arguments (by count, then by type).
	public static object Call(object o, string name, params object[] args)
	{
		MethodInfo m = o.GetType().GetMethods(All).Single(x => x.Name == name && Fits(x.GetParameters(), args));
		try { return m.Invoke(o, args); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
	}

	static bool Fits(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length != args.Length) return false;
		for (int i = 0; i < ps.Length; i++)
		{
			if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}

	public static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, All).GetValue(o);
	public static void Set(object o, string name, object value) => o.GetType().GetField(name, All).SetValue(o, value);
}

// Save records (gameSystem.spr_req_records.cs): the files under the save folder that slots, options and points use.
public class SaveTests
{
	[Fact]
	public void Saved_record_loads_back_and_a_missing_one_reads_as_zeros()
	{
		Host host = G.Start(freshSave: true);
		sbyte[] data = { 9, 9, 1, -2, 3, -4 };
		Assert.Equal(4, G.Call(host.Game, "data_idx_save", host.App, data, 3, 2, 4));
		sbyte[] back = { 7, 7, 7, 7, 7, 7 };
		// A file shorter than asked fills only its length.
		Assert.Equal(4, G.Call(host.Game, "data_idx_load", host.App, back, 3, 6));
		Assert.Equal(new sbyte[] { 1, -2, 3, -4, 7, 7 }, back);
		sbyte[] none = { 5, 5, 5 };
		Assert.Equal(-1, G.Call(host.Game, "data_idx_load", host.App, none, 4, 3));
		Assert.Equal(new sbyte[3], none);
	}

	[Fact]
	public void Short_record_is_stored_low_byte_first_and_loads_back()
	{
		Host host = G.Start(freshSave: true);
		short[] points = { 0x1234, -2, 300 };
		G.Call(host.Game, "data_idx_save_short", host.App, points, 6, 1, 2);
		Assert.Equal(new byte[] { 0xFE, 0xFF, 0x2C, 0x01 }, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "save", "savedata6")));
		short[] back = new short[2];
		G.Call(host.Game, "data_idx_load_short", host.App, back, 6, 4);
		Assert.Equal(new short[] { -2, 300 }, back);
	}
}
