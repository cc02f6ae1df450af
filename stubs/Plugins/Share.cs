// Stand-in for the share service (posting to Twitter). No network is behind it.
// It keeps what it was asked to share, and answers as a service with no network would: nothing is posted.
using System.Collections.Generic;

public static class Share
{
	public static readonly List<string> requests = new List<string>();

	// Returns whether the text was posted.
	public static bool post(string text)
	{
		requests.Add(text);
		return false;
	}
}
