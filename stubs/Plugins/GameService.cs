// Stand-in for the game service (Google Play Games sign-in and achievements) behind GSys.gpg_*.
// No account is behind it: it keeps the signed-in state and the achievements set, for the host and tests to read.
using System.Collections.Generic;

public static class GameService
{
	// Off unless the host allows it: sign-in is refused otherwise.
	public static bool sign_in_allowed;
	public static bool signed_in;
	// Achievement id to the highest percent reported while signed in.
	public static readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
	// How often the achievement list was opened.
	public static int shown;

	public static void sign_in()
	{
		if (sign_in_allowed) signed_in = true;
	}

	public static void sign_out()
	{
		signed_in = false;
	}

	public static void achievement_set(string id, float percent)
	{
		if (!signed_in) return;
		float old;
		if (!achievements.TryGetValue(id, out old) || percent > old) achievements[id] = percent;
	}

	public static void achievement_show()
	{
		if (signed_in) shown++;
	}
}
