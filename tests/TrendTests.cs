using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace lanlaLor.Tests
{
    /// <summary>The trend pages of a tapped tag and of a message's tags.</summary>
    public class TrendTests
    {
        // A DorleDor tag's recorded values of the last 7 hours, then of a picked start and end.
        [Fact]
        public void TagTrendPlotsLastSevenHoursThenPickedRange() =>
            PlotsLastSevenHoursThenPickedRange("仁武台麗朗廠", "原物料存量", "RM-AN-LI-601.PV", "[TagTrendPage]");

        // The same for a tag of a JWNaOH list, on JWNaOHTrendPage.
        [Fact]
        public void JWNaOHTrendPlotsLastSevenHoursThenPickedRange() =>
            PlotsLastSevenHoursThenPickedRange("仁武鹼廠", "片鹼加熱爐", "NAOH-FB-TI-701.PV", "[JWNaOHTrendPage]");

        static void PlotsLastSevenHoursThenPickedRange(string plant, string list, string tag, string page)
        {
            using var h = Harness.Start();
            h.LogIn();
            h.Tap(plant);
            h.Tap(list);
            var screen = h.Tap(tag);
            Assert.Contains(page, screen);
            Assert.Contains("[chart] " + tag, screen);
            var values = Recorded(h, tag);
            var lastSeven = values.Where(v => v.HoursAgo <= 7).ToList();
            AssertSeries(screen, lastSeven.Count, lastSeven.Last());

            // The picked values take the place of the plotted ones, and box-select bounds within them draw their lines.
            var picked = values.Where(v => v.HoursAgo > 3.5 && v.HoursAgo <= 10.5).ToList();
            double low = Math.Ceiling(picked.Min(v => v.Value.GetValue<double>())), high = Math.Floor(picked.Max(v => v.Value.GetValue<double>()));
            PickRangeAndLoad(h, low, high);
            screen = h.Phone.Screen();
            AssertSeries(screen, picked.Count, picked.Last());
            Assert.Contains($"[line] {low}\n", screen);
            Assert.Contains($"[line] {high}\n", screen);
        }

        // Picks 10.5 h ago to 3.5 h ago and the box-select bounds in the settings and queries.
        static void PickRangeAndLoad(Harness h, double low, double high)
        {
            var start = DateTime.Now.AddHours(-10.5);
            var end = DateTime.Now.AddHours(-3.5);
            h.Tap("設定");
            var dates = Numbers(h, "[date]");
            var times = Numbers(h, "[time]");
            h.Phone.Do($"date {dates[0]} {start:yyyy-MM-dd}");
            h.Phone.Do($"time {times[0]} {start:HH:mm}");
            h.Phone.Do($"date {dates[1]} {end:yyyy-MM-dd}");
            h.Phone.Do($"time {times[1]} {end:HH:mm}");
            var bounds = Numbers(h, "[entry] 可不填");
            h.Phone.Do($"type {bounds[^2]} {low}");
            h.Phone.Do($"type {bounds[^1]} {high}");
            var screen = h.Tap("[button] 查詢");
            Assert.DoesNotContain("[alert]", screen);
        }

        // A message with tags opens HistoricaltrendPage; the settings and the arrows change the window.
        [Fact]
        public void HistoricaltrendFollowsSettingsAndMoves()
        {
            using var h = Harness.Start();
            h.LogIn();
            h.Tap("訊息列表");
            Assert.True(h.Phone.WaitFor("PVC1 2520/2521", 30), h.Phone.Screen());
            var screen = h.Tap("PVC1 2520/2521");
            Assert.True(h.Phone.WaitFor("[HistoricaltrendPage]", 30), h.Phone.Screen());
            screen = h.Phone.Do("screen");
            // A 7 h window at 10 minutes: 43 values for each tag of the message.
            Assert.Contains("[series] LY_PVC1_2520_CL2_PE2: 43 points", screen);
            Assert.Contains("[series] LY_PVC1_2521_HCL_PE2: 43 points", screen);

            // Yesterday 12:00 at 1 hour: 08:30 to 15:30, 8 values.
            var day = DateTime.Today.AddDays(-1);
            h.Tap("設定");
            h.Phone.Do($"date {h.Phone.Find("[date]")} {day:yyyy-MM-dd}");
            h.Phone.Do($"time {h.Phone.Find("[time]")} 12:00");
            h.Type("[entry] 間隔", "1");
            screen = h.Phone.Do($"pick {h.Phone.Find("[picker]")} 小時");
            Assert.Contains("預估查詢資料約 7 筆", screen);
            screen = h.Tap("[button] 查詢");
            AssertLast(h, screen, "LY_PVC1_2520_CL2_PE2", 8, day.AddHours(15.5));

            screen = h.Tap("[button] ◀");
            AssertLast(h, screen, "LY_PVC1_2520_CL2_PE2", 8, day.AddHours(8.5));
            AssertLast(h, screen, "LY_PVC1_2521_HCL_PE2", 8, day.AddHours(8.5));
            screen = h.Tap("[button] ▶");
            AssertLast(h, screen, "LY_PVC1_2520_CL2_PE2", 8, day.AddHours(15.5));
        }

        // The tag's series shows count points, the last at that local time with the data file's value there:
        // the value recorded then, or the line between the two recorded around it.
        static void AssertLast(Harness h, string screen, string tag, int count, DateTime last)
        {
            var m = Regex.Match(screen, $@"\[series\] {tag}: {count} points, last {last:yyyy-MM-dd HH:mm:ss} = (\S+)");
            Assert.True(m.Success, screen);
            double hoursAgo = (DateTime.Now - last).TotalHours;
            var values = Recorded(h, tag);
            var before = values.Last(v => v.HoursAgo >= hoursAgo);
            var after = values.First(v => v.HoursAgo <= hoursAgo);
            double a = before.Value.GetValue<double>(), b = after.Value.GetValue<double>();
            double expected = before.HoursAgo == after.HoursAgo ? a : a + (b - a) * (before.HoursAgo - hoursAgo) / (before.HoursAgo - after.HoursAgo);
            Assert.InRange(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), expected - 0.001, expected + 0.001);
        }

        // The tag's recorded values in the data file ("*-Nh" / "*-Nm"), oldest first.
        static (double HoursAgo, JsonNode Value)[] Recorded(Harness h, string tag)
        {
            var node = h.Data["tags"].AsArray().First(t => (string)t["name"] == tag);
            return node["values"].AsArray()
                .Select(v => (HoursAgo: HoursAgo((string)v["time"]), Value: v["value"]))
                .OrderByDescending(v => v.HoursAgo).ToArray();
        }

        static double HoursAgo(string time)
        {
            var m = Regex.Match(time, @"^\*-(\d+(?:\.\d+)?)([hm])$");
            Assert.True(m.Success, "unexpected time in the data file: " + time);
            var n = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            return m.Groups[2].Value == "h" ? n : n / 60;
        }

        // The line series shows the count and its last point: the value's time as local "MM/dd HH:mm:ss" (the data
        // file's times count back from the Server's now) and its value.
        static void AssertSeries(string screen, int count, (double HoursAgo, JsonNode Value) last)
        {
            var m = Regex.Match(screen, @"\[series\] LineSeries: (\d+) points, last (.+) = (.+)");
            Assert.True(m.Success, screen);
            Assert.Equal(count, int.Parse(m.Groups[1].Value));
            var shown = DateTime.ParseExact(m.Groups[2].Value, "MM/dd HH:mm:ss", CultureInfo.CurrentCulture);
            Assert.InRange((DateTime.Now.AddHours(-last.HoursAgo) - shown).TotalSeconds, -5, 60);
            Assert.Equal(last.Value.GetValue<double>().ToString(CultureInfo.InvariantCulture), m.Groups[3].Value.Trim());
        }

        static int[] Numbers(Harness h, string text) =>
            h.Phone.Screen().Split('\n').Select(l => l.Trim()).Where(l => l.Contains(text))
                .Select(l => int.Parse(l.Split(' ')[0])).ToArray();
    }
}
