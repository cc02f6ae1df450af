/*
 * The game's sound driver. Requests go by channel to the sound device (SoundDevice in
 * stubs/Plugins); channel AudioTable.CH_BGM carries the music, 1 and 3 the sound effects.
 */
namespace Slb
{
	public static class AudioTable
	{
		public const int CH_BGM = 0;
	}

	public static class SndDrv
	{
		// The last music number asked for; scripts keep it to play the same piece again later.
		public static int last_snd_no = -1;

		// A negative number silences the music.
		public static void bgm_req(int no)
		{
			last_snd_no = no;
			SoundDevice.play(AudioTable.CH_BGM, no);
		}

		// True while music sounds on the music channel.
		public static bool jingle_play_chk()
		{
			return SoundDevice.playing[AudioTable.CH_BGM] != -1;
		}

		public static void se_req(int no, int ch)
		{
			SoundDevice.play(ch, no);
		}

		public static void se_stop(int ch)
		{
			SoundDevice.stop(ch);
		}
	}
}
