using System;
using System.Globalization;

/// <summary>
/// Turns the game's numbers into short display strings. Below a thousand a number shows whole;
/// from a thousand up it keeps three significant digits, cut rather than rounded, with a suffix
/// for each power of a thousand: K, M, B, T, then aa, ab ... az, ba ... For example 1234 gives
/// "1.23K", 45678901 gives "45.6M" and 999999 gives "999K".
/// </summary>
public static class NumberStringGenerator
{
    private const double k_Thousand = 1000d;
    private const int k_LetterCount = 26;
    /// <summary>
    /// Guards the cut against values like 1.23 stored as 1.2299999.
    /// </summary>
    private const double k_Epsilon = 1e-9;

    private static readonly string[] s_Suffixes = { string.Empty, "K", "M", "B", "T" };

    /// <summary>
    /// Below a thousand the fraction is dropped, so 12.7 shows as "12".
    /// </summary>
    public static string GetString(double value)
    {
        if (value < k_Thousand)
        {
            return Math.Floor(value).ToString("0", CultureInfo.InvariantCulture);
        }

        return GetShortString(value);
    }

    /// <summary>
    /// Below a thousand up to two decimals are kept, so 1.5 shows as "1.5" and 12.345 as "12.35".
    /// </summary>
    public static string GetStringWithDecimals(double value)
    {
        if (value < k_Thousand)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        return GetShortString(value);
    }

    private static string GetShortString(double value)
    {
        int group = 0;
        while (value >= k_Thousand)
        {
            value /= k_Thousand;
            ++group;
        }

        // 1 to 9.99 keeps two decimals, 10 to 99.9 one, 100 to 999 none.
        int decimals = value >= 100d ? 0 : (value >= 10d ? 1 : 2);
        double scale = Math.Pow(10d, decimals);
        double cut = Math.Floor(value * scale + k_Epsilon) / scale;

        return cut.ToString("F" + decimals, CultureInfo.InvariantCulture) + GetSuffix(group);
    }

    private static string GetSuffix(int group)
    {
        if (group < s_Suffixes.Length)
        {
            return s_Suffixes[group];
        }

        int index = group - s_Suffixes.Length;
        return new string(new char[] { (char)('a' + index / k_LetterCount), (char)('a' + index % k_LetterCount) });
    }
}
