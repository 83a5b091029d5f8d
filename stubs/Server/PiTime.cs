// Stand-in for the PI Web API servers: PI time strings and intervals, as the app's requests and the
// data file write them.
//
// Time convention (the data file and the requests use the same one): a time is a PI time string,
// resolved against "now" when a request is answered:
//   "*" now, "t"/"today" and "y"/"yesterday" local midnight, each optionally followed by offsets
//   such as "-7H", "+8h", "-1d", "-30m", "-2w", "-1mo" (a bare offset like "-2h" counts from now);
//   or an absolute date/time, quoted or not: ISO 8601 ("2024-05-01T08:00:00Z", "...+08:00"),
//   "2023-12-31 22:30:00Z", "01 Jan 2024 00:00:00", "12/13/2026 00:00:00". A time without a zone is
//   local time of this machine, as PI takes it in the server's zone.
// So a recorded value at "*-2h" is always two hours old, and one at "2024-05-01T08:00:00Z" stays put.
using System.Globalization;
using System.Text.RegularExpressions;

namespace Server
{
    static class PiTime
    {
        static readonly Regex Relative = new Regex(
            @"^(?<base>\*|now|today|yesterday|t|y)?(?<offs>(\s*[+-]\s*\d+(\.\d+)?\s*[a-z]+)*)\s*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        static readonly Regex Offset = new Regex(@"([+-])\s*(\d+(?:\.\d+)?)\s*([a-z]+)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>Resolves a PI time string to UTC; false when it is not one.</summary>
        public static bool TryParse(string text, DateTime nowUtc, out DateTime utc)
        {
            utc = default;
            string s = (text ?? "").Trim().Trim('\'', '"').Trim();
            if (s.Length == 0)
            {
                return false;
            }
            Match m = Relative.Match(s);
            if (m.Success && (m.Groups["base"].Success || m.Groups["offs"].Value.Trim().Length > 0))
            {
                DateTime t;
                switch (m.Groups["base"].Value.ToLowerInvariant())
                {
                    case "t":
                    case "today":
                        t = nowUtc.ToLocalTime().Date.ToUniversalTime();
                        break;
                    case "y":
                    case "yesterday":
                        t = nowUtc.ToLocalTime().Date.AddDays(-1).ToUniversalTime();
                        break;
                    default:
                        t = nowUtc;
                        break;
                }
                foreach (Match o in Offset.Matches(m.Groups["offs"].Value))
                {
                    double n = double.Parse(o.Groups[2].Value, CultureInfo.InvariantCulture) * (o.Groups[1].Value == "-" ? -1 : 1);
                    if (!TryAdd(t, n, o.Groups[3].Value, out t))
                    {
                        return false;
                    }
                }
                utc = t;
                return true;
            }
            const DateTimeStyles styles = DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, styles, out utc)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, styles, out utc);
        }

        /// <summary>Parses an interval such as "10m", "1h", "4 m", "1month" into a step function.</summary>
        public static bool TryParseInterval(string text, out Func<DateTime, int, DateTime> step)
        {
            step = null;
            Match m = Regex.Match((text ?? "").Trim(), @"^(\d+(?:\.\d+)?)\s*([a-z]+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (!m.Success)
            {
                return false;
            }
            double n = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            string unit = m.Groups[2].Value;
            if (n <= 0 || !TryAdd(DateTime.UnixEpoch.AddYears(100), n, unit, out _))
            {
                return false;
            }
            step = (start, i) => TryAdd(start, n * i, unit, out DateTime t) ? t : DateTime.MaxValue;
            return true;
        }

        static bool TryAdd(DateTime t, double n, string unit, out DateTime result)
        {
            result = t;
            try
            {
                switch (unit.ToLowerInvariant())
                {
                    case "s": case "sec": case "secs": case "second": case "seconds":
                        result = t.AddSeconds(n); return true;
                    case "m": case "min": case "mins": case "minute": case "minutes":
                        result = t.AddMinutes(n); return true;
                    case "h": case "hr": case "hrs": case "hour": case "hours":
                        result = t.AddHours(n); return true;
                    case "d": case "day": case "days":
                        result = t.AddDays(n); return true;
                    case "w": case "wk": case "week": case "weeks":
                        result = t.AddDays(7 * n); return true;
                    case "mo": case "mon": case "month": case "months":
                        result = t.AddMonths((int)n); return true;
                    case "y": case "yr": case "year": case "years":
                        result = t.AddYears((int)n); return true;
                    default:
                        return false;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>PI's timestamp form: UTC, ISO 8601, ending in Z.</summary>
        public static string Format(DateTime utc) =>
            utc.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", CultureInfo.InvariantCulture);
    }
}
