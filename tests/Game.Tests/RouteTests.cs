using Xunit;

// Walking to a tapped point: the route finder of GSys over the map's own tile rules.
public class RouteTests
{
	// A 3x3 chip map, 60-pixel chips; walls (tile 200, at or above atrWlk[1]) on the chips given.
	static GSys Map(Host host, params (int x, int y)[] walls)
	{
		var app = host.App;
		app.map_size_x = app.map_size_y = 3;
		app.atrWlk[1] = 100;
		app.plyIdx = 0;
		app.gchr_atr_size_x[0] = app.gchr_atr_size_y[0] = 60;
		for (int x = 0; x < 3; x++)
		{
			app.map_data[x] = new int[3];
			app.map_ex_data[x] = new sbyte[3];
			app.map_ex_data_hit[x] = new short[3];
			app.map_dat_height[x] = new sbyte[3];
		}
		foreach (var w in walls) app.map_data[w.x][w.y] = 200;
		return G.Get<GSys>(host.Game, "GSYS");
	}

	static (int, int) P(Pnt.Point2D p) => (p.x, p.y);

	[Fact]
	public void Route_goes_around_a_wall_corner_by_corner()
	{
		Host host = G.Start();
		GSys sys = Map(host, (1, 0), (1, 1));
		Assert.Equal((120, 0), P(sys.next_map_posi_get(0, 0, 120, 0, -1)));
		Assert.Equal((0, 120), P(sys.next_map_posi_ctrl(0, 0)));
		Assert.Equal((120, 120), P(sys.next_map_posi_ctrl(0, 120)));
		Assert.Equal((120, 0), P(sys.next_map_posi_ctrl(120, 120)));
		Assert.Equal((-1, -1), P(sys.next_map_posi_ctrl(120, 0)));
	}

	[Fact]
	public void No_route_through_a_closed_wall()
	{
		Host host = G.Start();
		GSys sys = Map(host, (1, 0), (1, 1), (1, 2));
		Assert.Equal((-1, -1), P(sys.next_map_posi_get(0, 0, 120, 0, -1)));
		Assert.Equal((-1, -1), P(sys.next_map_posi_ctrl(0, 0)));
	}
}
