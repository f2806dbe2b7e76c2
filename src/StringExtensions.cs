// Short number texts (1500 -> "1.5k", as the balls show them) and repeated characters.
public static class StringExtensions
{
	private static readonly long[] _units = { 1000000000000000000, 1000000000000000, 1000000000000, 1000000000, 1000000, 1000 };
	private static readonly string[] _suffixes = { "Q", "q", "t", "b", "m", "k" };

	public static string ToSimpleK(this long val)
	{
		for (int i = 0; i < _units.Length; i++)
		{
			// Strictly greater, so exactly 1000 stays "1000" while 1001 gives "1.0k". Negative
			// values never match and print in full.
			if (val > _units[i])
			{
				// Rounds to one decimal in the current culture, so 1234567 / 1000000 gives "1.2m".
				return ((decimal)val / _units[i]).ToString("0.0") + _suffixes[i];
			}
		}
		return val.ToString();
	}

	public static string ToSimpleK(this int val)
	{
		return ToSimpleK((long)val);
	}

	public static string Repeat(char c, int count)
	{
		return new string(c, count);
	}
}
