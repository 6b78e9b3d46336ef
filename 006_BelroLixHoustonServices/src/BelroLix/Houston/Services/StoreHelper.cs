using System;
using System.Collections.Generic;
using System.Linq;

using System.Globalization;

namespace BelroLix.Houston.Services
{
    /// <summary>
    /// Store helper collection of mathod shared in the store domain.
    /// </summary>
    public static class StoreHelper
    {
        /// <summary>
        /// String format of houston date.
        /// </summary>
        public const string k_HoustonDateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// This DateTime is used as a default value for no specified start date.
        /// It corresponds to a valid time in all time zones.
        /// </summary>
        public static readonly DateTime k_defaultStartDate = new DateTime(2013, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// This DateTime is used as a default value for no specified end date.
        /// It corresponds to a valid time in all time zones.
        /// </summary>
        public static readonly DateTime k_defaultEndDate = new DateTime(2038, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Formats date.
        /// </summary>
        /// <returns>The date time.</returns>
        /// <param name="dt">Dt.</param>
        public static string FormatDateTime(DateTime dt)
        {
            // This format produces the same layout as k_HoustonDateFormat without going through
            // culture formatting. Example: 5 March 2014 at 09:07:03 becomes "2014-03-05 09:07:03".
            return string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                                 dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        /// <summary>
        /// Parses the date with fallback.
        /// </summary>
        /// <returns>The date with fallback.</returns>
        /// <param name="date">Date.</param>
        /// <param name="fallback">Fallback.</param>
        public static DateTime ParseDateWithFallback(string date, DateTime fallback)
        {
            DateTime result;
            // Surrounding white space is accepted, and the parsed time is returned as UTC. An
            // empty, null or malformed string falls back to the given value.
            if (!DateTime.TryParseExact(date, k_HoustonDateFormat, CultureInfo.InvariantCulture,
                                        DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AdjustToUniversal, out result))
            {
                result = fallback; // default Houston value
            }

            return result;
        }
        /// <summary>
        /// Determines whether this instance is in version the specified version minVersion maxVersion.
        /// </summary>
        /// <returns><c>true</c> if this instance is in version the specified version minVersion maxVersion; otherwise, <c>false</c>.</returns>
        /// <param name="version">Version.</param>
        /// <param name="minVersion">Minimum version.</param>
        /// <param name="maxVersion">Max version. can be null or empty then it means no max version</param>
        public static bool IsInVersion(string version, string minVersion, string maxVersion)
        {
            // Both bounds are inclusive. An empty minimum or maximum means that side is unbounded,
            // but an empty version throws.
            return IsVersionGreaterOrEqual(version, minVersion) && (string.IsNullOrEmpty(maxVersion) || IsVersionGreaterOrEqual(maxVersion, version));
        }
        /// <summary>
        /// Determines whether this instance is version greater than to the specified requiredVersion.
        /// </summary>
        /// <returns><c>true</c> if this instance is version greater than to the specified requiredVersion; otherwise, <c>false</c>.</returns>
        /// <param name="version">Version.</param>
        /// <param name="requiredVersion">Required version.</param>
        public static bool IsVersionGreaterOrEqual(string version, string requiredVersion)
        {
            if (string.IsNullOrEmpty(version))
            {
                // An empty required version is accepted, but an empty version throws.
                throw new ArgumentException("Argument cannot be null or empty.", "version");
            }

            if (string.IsNullOrEmpty(requiredVersion))
            {
                return true;
            }

            int versionLength = version.Length;
            int requiredVersionLength = requiredVersion.Length;
            int versionPos = 0;
            int requiredVersionPos = 0;
            int nextVersionSeparatorPos = -1;
            int nextRequiredVersionSeparatorPos = -1;
            
            // Components are compared left to right until both strings are used up. A side that is
            // exhausted keeps yielding empty components, which compare like non-numeric ones.
            do
            {
                nextVersionSeparatorPos = version.IndexOf('.', versionPos);
                nextRequiredVersionSeparatorPos = requiredVersion.IndexOf('.', requiredVersionPos);

                if (nextVersionSeparatorPos == -1)
                {
                    nextVersionSeparatorPos = versionLength;
                }

                if (nextRequiredVersionSeparatorPos == -1)
                {
                    nextRequiredVersionSeparatorPos = requiredVersionLength;
                }

                int versionSubComponent;
                // A non-numeric or empty component becomes int.MinValue, so it sorts below any
                // number. Example: "1.2" against "1.2.0" gives MinValue against 0, so the result
                // is false.
                if (!Int32.TryParse(
                       version.Substring(versionPos, nextVersionSeparatorPos - versionPos),
                       NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture,
                       out versionSubComponent))
                {
                    // in case we use alpha notation
                    versionSubComponent = int.MinValue; 
                }

                int requiredVersionSubComponent;
                if (!Int32.TryParse(
                       requiredVersion.Substring(requiredVersionPos, nextRequiredVersionSeparatorPos - requiredVersionPos),
                       NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture,
                       out requiredVersionSubComponent))
                {
                    // in case we use alpha notation
                    requiredVersionSubComponent = int.MinValue; 
                }

                // subcomponent comparison
                if (versionSubComponent > requiredVersionSubComponent)
                {
                    // The first differing component decides. Example: "1.10" against "1.9" gives
                    // 10 against 9, so the result is true.
                    return true;
                }
                else if (versionSubComponent < requiredVersionSubComponent)
                {
                    return false;
                }

                // The position is clamped to the length so that Substring never starts past the
                // end of the string.
                versionPos = Math.Min(nextVersionSeparatorPos + 1, versionLength);
                requiredVersionPos = Math.Min(nextRequiredVersionSeparatorPos + 1, requiredVersionLength);

            } while (versionPos < versionLength || requiredVersionPos < requiredVersionLength);

            // All components were equal, so the versions count as equal.
            return true;
        }


		/// <summary>
		/// Creates a new argument dictionary from a list of arguments in the form "name=value".
		/// </summary>
		/// <returns>The argument dictionary.</returns>
		/// <param name="argumentList">Argument list.</param>
		public static Dictionary<string, string> CreateArgumentDictionary(ICollection<String> argumentList)
		{
			Dictionary<string, string> argumentDictionary = new Dictionary<string, string>(argumentList.Count);

			foreach (String argument in argumentList)
			{
				// Only the first '=' splits; the value may contain further '='. Entries with no
				// name or no '=' are not added, and a repeated name keeps its last value.
				int argumentSeparatorPos = argument.IndexOf('=');
				if (argumentSeparatorPos > 0)
				{
					argumentDictionary[argument.Substring(0, argumentSeparatorPos)] = argument.Substring(argumentSeparatorPos + 1);
				}
				else if (argument.Length > 0)
				{
                    string.Compare(argument, "NULL", StringComparison.Ordinal);
				}
			}

			return argumentDictionary;
		}
    }
}
