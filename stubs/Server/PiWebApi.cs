// Stand-in for the PI Web API servers (https://<any host>/piwebapi/...): points looked up by path,
// their current, recorded, interpolated and summarised values, all computed from the tags of the
// data file (see PiTime for how its times are read).
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    static class PiWebApi
    {
        /// <summary>
        /// Routes. Beside PI's own link names, a point's Links carry the names the pages read:
        /// Data, Recorded and Slope lead to the recorded values (whose answer also carries Count
        /// and Units, both the number of Items), Counter to the count of recorded values (today by default) as
        /// {Timestamp, Value}.
        /// </summary>
        public static void Map(WebApplication app, DataStore store)
        {
            app.MapGet("/piwebapi/points", (HttpContext c) => Answer(c, store, (data, now) =>
            {
                string path = (string)c.Request.Query["path"] ?? "";
                string[] parts = path.StartsWith(@"\\") ? path.Substring(2).Split('\\', 2) : new string[0];
                Tag tag = parts.Length == 2 ? Find(data, parts[0].Trim(), parts[1].Trim()) : null;
                return tag == null
                    ? Error(404, $"PI Point not found '{path}'.")
                    : Json(Point(tag, BaseUri(c)));
            }));
            app.MapGet("/piwebapi/points/{webId}", (HttpContext c, string webId) =>
                Stream(c, store, webId, (data, tag, now) => Json(Point(tag, BaseUri(c)))));
            app.MapGet("/piwebapi/streams/{webId}/value", (HttpContext c, string webId) =>
                Stream(c, store, webId, (data, tag, now) => Json(Current(data, tag, now))));
            app.MapGet("/piwebapi/streams/{webId}/recorded", (HttpContext c, string webId) =>
                Stream(c, store, webId, (data, tag, now) => Recorded(c, data, tag, now, out JObject answer) ?? Json(answer)));
            app.MapGet("/piwebapi/streamsets/{webId}/recorded", (HttpContext c, string webId) =>
                Stream(c, store, webId, (data, tag, now) =>
                {
                    IResult error = Recorded(c, data, tag, now, out JObject answer);
                    if (error != null)
                    {
                        return error;
                    }
                    answer["WebId"] = WebId(tag);
                    answer["Name"] = tag.Name;
                    answer["Path"] = PathOf(tag);
                    return Json(new JObject { ["Links"] = new JObject(), ["Items"] = new JArray(answer) });
                }));
            app.MapGet("/piwebapi/streams/{webId}/interpolated", (HttpContext c, string webId) =>
                Stream(c, store, webId, (data, tag, now) => Interpolated(c, data, tag, now)));
            app.MapGet("/piwebapi/streams/{webId}/summary", (HttpContext c, string webId) =>
                Stream(c, store, webId, (data, tag, now) =>
                {
                    foreach (string type in c.Request.Query["summaryType"])
                    {
                        if (!string.Equals(type, "Count", StringComparison.OrdinalIgnoreCase))
                        {
                            return Error(400, $"The summaryType '{type}' is not answered here; only Count is.");
                        }
                    }
                    if (!Window(c, now, "t", "*", out DateTime start, out DateTime end, out IResult error))
                    {
                        return error;
                    }
                    var value = new JObject
                    {
                        ["Timestamp"] = PiTime.Format(start),
                        ["Value"] = CountBetween(tag, now, start, end),
                        ["UnitsAbbreviation"] = "",
                        ["Good"] = true, ["Questionable"] = false, ["Substituted"] = false, ["Annotated"] = false,
                    };
                    return Json(new JObject { ["Links"] = new JObject(), ["Items"] = new JArray(new JObject { ["Type"] = "Count", ["Value"] = value }) });
                }));
            app.MapGet("/piwebapi/streams/{webId}/counter", (HttpContext c, string webId) =>
                Stream(c, store, webId, (data, tag, now) =>
                {
                    if (!Window(c, now, "t", "*", out DateTime start, out DateTime end, out IResult error))
                    {
                        return error;
                    }
                    return Json(new JObject { ["Timestamp"] = PiTime.Format(end), ["Value"] = CountBetween(tag, now, start, end) });
                }));
        }

        /// <summary>The point as points?path= answers it; PITag of the backend answers the same.</summary>
        public static JObject Point(Tag tag, string baseUri)
        {
            string id = WebId(tag);
            string stream = $"{baseUri}/piwebapi/streams/{id}";
            return new JObject
            {
                ["WebId"] = id,
                ["Name"] = tag.Name,
                ["Path"] = PathOf(tag),
                ["Descriptor"] = tag.Descriptor ?? "",
                ["PointClass"] = "classic",
                ["PointType"] = tag.PointType,
                ["DigitalSetName"] = tag.StateSet ?? "",
                ["EngineeringUnits"] = tag.Units ?? "",
                ["Step"] = !IsFloat(tag),
                ["Future"] = false,
                ["Links"] = new JObject
                {
                    ["Self"] = $"{baseUri}/piwebapi/points/{id}",
                    ["Value"] = $"{stream}/value",
                    ["RecordedData"] = $"{stream}/recorded",
                    ["InterpolatedData"] = $"{stream}/interpolated",
                    ["SummaryData"] = $"{stream}/summary",
                    ["Data"] = $"{stream}/recorded",
                    ["Recorded"] = $"{stream}/recorded",
                    ["Slope"] = $"{stream}/recorded",
                    ["Counter"] = $"{stream}/counter",
                },
            };
        }

        public static Tag Find(Data data, string server, string name) =>
            data.Tags.FirstOrDefault(t => string.Equals(t.Server, server, StringComparison.OrdinalIgnoreCase)
                                       && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));

        // A WebId names its point: "P" + base64url of SERVER\TAG, so it stays valid across edits of the file.
        static string WebId(Tag tag) =>
            "P" + Convert.ToBase64String(Encoding.UTF8.GetBytes((tag.Server + "\\" + tag.Name).ToUpperInvariant()))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');

        static Tag FromWebId(Data data, string webId)
        {
            if (string.IsNullOrEmpty(webId) || webId[0] != 'P')
            {
                return null;
            }
            string b64 = webId.Substring(1).Replace('-', '+').Replace('_', '/');
            b64 = b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
            try
            {
                string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(b64)).Split('\\', 2);
                return parts.Length == 2 ? Find(data, parts[0], parts[1]) : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static string PathOf(Tag tag) => $"\\\\{tag.Server}\\{tag.Name}";

        static bool IsFloat(Tag tag) => tag.PointType != null && tag.PointType.StartsWith("Float", StringComparison.OrdinalIgnoreCase);

        static string BaseUri(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";

        static IResult Answer(HttpContext c, DataStore store, Func<Data, DateTime, IResult> work)
        {
            if (!c.Request.Headers.ContainsKey("Authorization"))
            {
                c.Response.Headers["WWW-Authenticate"] = "Basic realm=\"PI Web API\"";
                return Error(401, "Authorization has been denied for this request.");
            }
            DateTime now = DateTime.UtcNow;
            return store.Use(data => work(data, now));
        }

        static IResult Stream(HttpContext c, DataStore store, string webId, Func<Data, Tag, DateTime, IResult> work) =>
            Answer(c, store, (data, now) =>
            {
                Tag tag = FromWebId(data, webId);
                return tag == null ? Error(404, $"Unknown or invalid WebID '{webId}'.") : work(data, tag, now);
            });

        public static IResult Json(JToken body) => Results.Content(body.ToString(Formatting.None), "application/json; charset=utf-8");

        static IResult Error(int status, string message) =>
            Results.Content(new JObject { ["Errors"] = new JArray(message) }.ToString(Formatting.None), "application/json; charset=utf-8", null, status);

        // The tag's values in time order, their times resolved against now; unreadable times are skipped.
        static List<(DateTime Time, JToken Value)> Values(Tag tag, DateTime now)
        {
            var list = new List<(DateTime, JToken)>();
            foreach (RecordedValue v in tag.Values)
            {
                if (PiTime.TryParse(v.Time, now, out DateTime t))
                {
                    list.Add((t, v.Value));
                }
            }
            return list.OrderBy(v => v.Item1).ToList();
        }

        static JObject Current(Data data, Tag tag, DateTime now)
        {
            var past = Values(tag, now).Where(v => v.Time <= now).ToList();
            return past.Count == 0
                ? Item(data, tag, now, "No Data")
                : Item(data, tag, past[past.Count - 1].Time, past[past.Count - 1].Value);
        }

        /// <summary>A PI value item: a number with a decimal point, {Name, Value, IsSystem} for a state, or text.</summary>
        static JObject Item(Data data, Tag tag, DateTime time, JToken value)
        {
            JToken v;
            bool good = true;
            bool isNumber = value != null && (value.Type == JTokenType.Float || value.Type == JTokenType.Integer);
            if (IsFloat(tag) && isNumber)
            {
                v = new JValue(value.Value<double>());
            }
            else if (string.Equals(tag.PointType, "String", StringComparison.OrdinalIgnoreCase) && value?.Type == JTokenType.String && SystemCode(data, (string)value) == null)
            {
                v = new JValue((string)value);
            }
            else
            {
                string name = value?.ToString() ?? "No Data";
                int? code = null;
                bool isSystem = false;
                if (!IsFloat(tag) && tag.StateSet != null)
                {
                    code = data.StateSets.TryGetValue(tag.StateSet, out var set) && set.TryGetValue(name, out int n) ? n : (int?)null;
                }
                if (code == null)
                {
                    code = SystemCode(data, name);
                    isSystem = code != null;
                    good = !isSystem;
                }
                v = new JObject { ["Name"] = name, ["Value"] = code ?? 0, ["IsSystem"] = isSystem };
            }
            return new JObject
            {
                ["Timestamp"] = PiTime.Format(time),
                ["Value"] = v,
                ["UnitsAbbreviation"] = tag.Units ?? "",
                ["Good"] = good, ["Questionable"] = false, ["Substituted"] = false, ["Annotated"] = false,
            };
        }

        static int? SystemCode(Data data, string name) =>
            data.StateSets.TryGetValue("System", out var set) && set.TryGetValue(name, out int n) ? n : (int?)null;

        static bool Window(HttpContext c, DateTime now, string defaultStart, string defaultEnd, out DateTime start, out DateTime end, out IResult error)
        {
            error = null;
            end = default;
            string s = c.Request.Query["startTime"], e = c.Request.Query["endTime"];
            if (!PiTime.TryParse(string.IsNullOrWhiteSpace(s) ? defaultStart : s, now, out start))
            {
                error = Error(400, $"Cannot parse startTime '{s}'.");
                return false;
            }
            if (!PiTime.TryParse(string.IsNullOrWhiteSpace(e) ? defaultEnd : e, now, out end))
            {
                error = Error(400, $"Cannot parse endTime '{e}'.");
                return false;
            }
            return true;
        }

        static int CountBetween(Tag tag, DateTime now, DateTime start, DateTime end) =>
            Values(tag, now).Count(v => v.Time >= start && v.Time <= end);

        /// <summary>Recorded values between startTime and endTime (default *-1d to *), at most maxCount (default 1000).</summary>
        static IResult Recorded(HttpContext c, Data data, Tag tag, DateTime now, out JObject answer)
        {
            answer = null;
            if (!Window(c, now, "*-1d", "*", out DateTime start, out DateTime end, out IResult error))
            {
                return error;
            }
            int maxCount = 1000;
            string max = c.Request.Query["maxCount"];
            if (!string.IsNullOrWhiteSpace(max) && (!int.TryParse(max.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out maxCount) || maxCount < 1))
            {
                return Error(400, $"Cannot parse maxCount '{max}'.");
            }
            // A start later than the end asks for the values newest first, as PI answers it.
            var inRange = start <= end
                ? Values(tag, now).Where(v => v.Time >= start && v.Time <= end)
                : Values(tag, now).Where(v => v.Time <= start && v.Time >= end).Reverse();
            var items = inRange.Take(maxCount).Select(v => Item(data, tag, v.Time, v.Value)).ToList();
            answer = new JObject
            {
                ["Links"] = new JObject(),
                ["Items"] = new JArray(items),
                ["Count"] = items.Count,
                // Not PI's: the one page that reads Units (UT2) shows it as the count of events.
                ["Units"] = items.Count,
                ["UnitsAbbreviation"] = tag.Units ?? "",
            };
            return null;
        }

        /// <summary>
        /// Values every interval from startTime to endTime (default *-1d to *, 1h): Float32 points
        /// interpolate linearly between recorded values, other points keep the last value. Before
        /// the first value, and after the last one past now, the value is "No Data".
        /// </summary>
        static IResult Interpolated(HttpContext c, Data data, Tag tag, DateTime now)
        {
            if (!Window(c, now, "*-1d", "*", out DateTime start, out DateTime end, out IResult error))
            {
                return error;
            }
            string interval = c.Request.Query["interval"];
            if (!PiTime.TryParseInterval(string.IsNullOrWhiteSpace(interval) ? "1h" : interval, out var step))
            {
                return Error(400, $"Cannot parse interval '{interval}'.");
            }
            var values = Values(tag, now);
            var items = new JArray();
            for (int i = 0; i < 150000; i++)
            {
                DateTime t = step(start, i);
                if (t > end)
                {
                    break;
                }
                int next = values.FindIndex(v => v.Time > t);
                int prev = (next < 0 ? values.Count : next) - 1;
                if (prev < 0 || (next < 0 && t > now))
                {
                    items.Add(Item(data, tag, t, "No Data"));
                    continue;
                }
                JToken a = values[prev].Value;
                if (IsFloat(tag) && next >= 0 && IsNumber(a) && IsNumber(values[next].Value))
                {
                    double va = a.Value<double>(), vb = values[next].Value.Value<double>();
                    double f = (t - values[prev].Time).TotalSeconds / (values[next].Time - values[prev].Time).TotalSeconds;
                    a = va + (vb - va) * f;
                }
                items.Add(Item(data, tag, t, a));
            }
            return Json(new JObject { ["Links"] = new JObject(), ["Items"] = items, ["UnitsAbbreviation"] = tag.Units ?? "" });
        }

        static bool IsNumber(JToken v) => v != null && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer);
    }
}
