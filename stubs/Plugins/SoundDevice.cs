// Stand-in for the sound output device that the game's sound driver (Slb.SndDrv) plays through.
// Nothing is heard: the class keeps what plays on each channel and the volumes, for the host and tests to read.
public static class SoundDevice
{
	// Sound number on each channel (0 music, 1 and 3 effects), -1 when silent. A sound stays
	// until it is stopped or replaced, since the device knows no lengths.
	public static readonly int[] playing = { -1, -1, -1, -1 };
	// 0-100: index 0 is music, 1 is effects (the option screen's two volume bars).
	public static readonly int[] volume = { 100, 100 };

	public static void play(int ch, int no)
	{
		playing[ch] = no < 0 ? -1 : no;
	}

	public static void stop(int ch)
	{
		playing[ch] = -1;
	}

	public static void set_volume(int idx, int vol)
	{
		volume[idx] = vol;
	}
}
