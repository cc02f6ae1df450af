/*
 * A point in map pixels, as the route calls of GSys return it.
 */
namespace Pnt
{
	public class Point2D
	{
		public int x;
		public int y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
