using Xunit;

// A connected pad's left stick (dim_key_move_ctrl turns it into direction bits through
// search_deg4096) walks the player and moves the field menu's cursor as the D-pad does.
public class PadStickJobTests
{
	[Fact]
	public void The_stick_walks_the_player_and_moves_the_field_menu_cursor()
	{
		Host host = NewGameTests.NewGameToField();
		gameSystem.GameLib app = host.App;
		host.Run("pad");
		host.Run("stick 1 0 4");
		Assert.Equal(4 * 60 + 45, app.gchr_x[app.plyIdx]);
		Assert.Equal(3 * 60, app.gchr_y[app.plyIdx]);
		foreach (string line in new[] { "press Menu", "frames 30", "stick 1 0 2", "frames 5", "stick 1 0 2", "frames 5" }) host.Run(line);
		Assert.Equal(2, app.selMnu);
		host.Run("button A");
		host.Run("frames 30");
		Assert.Contains("ゆき", host.Screen());
	}
}
