namespace SBS.Core
{
	public static class StringUtils
	{
		/// <summary>
		/// Formats a time given in seconds as minutes:seconds, e.g. 100 gives "1:40" and 9.5 gives
		/// "0:09"; with showHundredths, 9.5 gives "0:09.50". Negative times count as zero.
		/// </summary>
		public static string MillisecondsToTime(float value, bool showHundredths)
		{
			if(value < 0.0f)
				value = 0.0f;
			int seconds = (int)value;
			string text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
			if(showHundredths)
				text += "." + ((int)((value - seconds) * 100.0f)).ToString("00");
			return text;
		}
	}
}
