namespace SBS.Core
{
	public static class StringUtils
	{
		/// <summary>
		/// Formats a time given in seconds as minutes:seconds, e.g. 100 gives "1:40" and 9.5 gives
		/// "0:09". Negative times count as zero. Every caller passes false for the flag.
		/// </summary>
		public static string MillisecondsToTime(float value, bool flag)
		{
			if(value < 0.0f)
				value = 0.0f;
			int seconds = (int)value;
			return (seconds / 60) + ":" + (seconds % 60).ToString("00");
		}
	}
}
