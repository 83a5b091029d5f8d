using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;

namespace lanlaLor.Tests
{
    /// <summary>環境監控 -> 林園廠區 -> IPCC, the unit pages with their detectors' readings and counts.</summary>
    public class IpccTests
    {
        static readonly string[] Tiles = { "PVC1", "PVC2", "UT1", "UT2", "UT3", "VCM1", "VCM2", "VCM3", "PP1", "PP2", "PP3", "PP4", "PP5", "PP6" };

        static void OpenIpcc(Harness h)
        {
            h.LogIn();
            h.Tap("環境監控");
            Assert.True(h.Phone.WaitFor("林園廠區", 10), h.Phone.Screen());
            h.Tap("林園廠區");
            Assert.True(h.Phone.WaitFor("[LYEnvirProtectMonPage]", 10), h.Phone.Screen());
            h.Tap("IPCC");
            Assert.True(h.Phone.WaitFor("[JALNOVIAHomePage]", 10), h.Phone.Screen());
        }

        static void Back(Harness h, string page = "JALNOVIAHomePage")
        {
            h.Phone.Do("back");
            Assert.True(h.Phone.WaitFor($"[{page}]", 10), h.Phone.Screen());
        }

        // Nothing in the app opens LYIPCCPP11Page (only its own page 2 pages back to it) or LYIPCCPP1testPage, so the
        // test opens them by their registered name with the IPCC home page's own navigation service.
        static void OpenByName(Harness h, string page)
        {
            Assert.True(h.Phone.WaitFor("[JALNOVIAHomePage]", 10), h.Phone.Screen());
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var home = ((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage;
                var navigation = (INavigationService)home.BindingContext.GetType()
                    .GetField("navigationService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(home.BindingContext);
                navigation.NavigateAsync(page);
            });
            Assert.True(h.Phone.WaitFor($"[{page}]", 10), h.Phone.Screen());
        }

        static JsonArray Values(Harness h, string tag) =>
            h.Data["tags"].AsArray().First(t => (string)t["name"] == tag)["values"].AsArray();

        // A time of the data file ("*-5m", "*-20h", "*-1d-40m") on this machine's clock.
        static DateTime At(JsonNode value)
        {
            var time = DateTime.Now;
            foreach (Match m in Regex.Matches((string)value["time"], @"([+-])(\d+)([dhm])"))
                time = time.AddMinutes((m.Groups[1].Value == "-" ? -1 : 1) * int.Parse(m.Groups[2].Value)
                    * (m.Groups[3].Value == "d" ? 1440 : m.Groups[3].Value == "h" ? 60 : 1));
            return time;
        }

        static List<JsonNode> Between(Harness h, string tag, DateTime start, DateTime end) =>
            Values(h, tag).Where(v => At(v) >= start && At(v) <= end).OrderBy(At).ToList();

        static string Text(JsonNode value) =>
            value["value"].GetValueKind() == JsonValueKind.Number ? ((double)value["value"]).ToString("0.00") : (string)value["value"];

        // The newest recorded value of the tag, as the pages show a reading.
        static string Reading(Harness h, string tag) => Text(Values(h, tag).OrderBy(At).Last());

        // The screen's lines without their numbers.
        static List<string> Lines(Harness h) =>
            h.Phone.Screen().Split('\n').Skip(1).Select(l => l.Trim()).Where(l => l.Length > 0)
                .Select(l => l.Substring(l.IndexOf(' ') + 1)).ToList();

        // Waits until the screen shows the texts one after another (empty texts are not shown).
        static void Shows(Harness h, params string[] texts)
        {
            var expected = texts.Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
            bool Found()
            {
                var lines = Lines(h);
                return Enumerable.Range(0, Math.Max(0, lines.Count - expected.Count + 1)).Any(i => lines.Skip(i).Take(expected.Count).SequenceEqual(expected));
            }
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!Found() && DateTime.UtcNow < end)
                System.Threading.Thread.Sleep(200);
            Assert.True(Found(), $"no '{string.Join(" / ", expected)}' on the screen:\n{h.Phone.Screen()}");
        }

        // Opens a unit page from its tile and checks each tab's rows (point/measurand, reading + unit, count + " 次"),
        // tapping the tab buttons 1, 2, 3 in turn.
        static void CheckUnit(Harness h, string unit, Func<string, string> units, Func<string, string> count, params string[] tabs)
        {
            h.Tap("[tap] " + unit);
            for (int i = 0; i < tabs.Length; i++)
            {
                if (i > 0)
                    h.Tap($"[button] {i + 1}");
                Shows(h, tabs[i].Split(' ').Select(row => row.Split('_')).SelectMany(r => new[]
                {
                    r[0] + "/" + r[1],
                    Reading(h, $"LY_{unit}_{r[0]}_{r[1]}_PE2") + units(r[1]),
                    count($"LY_{unit}_{r[0]}_{r[1]}_PE") + " 次",
                }).ToArray());
            }
            Back(h);
        }

        static string Ppm(string measurand) => " ppm";

        [Fact]
        public void EachOfTheFourteenTilesOpensItsPage()
        {
            using var h = Harness.Start();
            OpenIpcc(h);
            foreach (var tile in Tiles)
            {
                h.Tap("[tap] " + tile);
                Assert.True(h.Phone.WaitFor($"[LYIPCC{tile}Page]", 10), $"{tile}:\n{h.Phone.Screen()}");
                Back(h);
            }
        }

        [Fact]
        public void PP1PVC1AndPVC2CountTheLastDaysEvents()
        {
            using var h = Harness.Start();
            OpenIpcc(h);
            string LastDay(string tag) => Between(h, tag, DateTime.Now.AddDays(-1), DateTime.Now).Count.ToString();
            CheckUnit(h, "PP1", Ppm, LastDay, "3301_HCL 3302_CL2 3303_CL2 3304_HCL 3305_HCL 3306_NH3", "3307_NH3 3308_NH3 3309_CL2 3310_NH3 3311_NH3");
            // 2527's only event is older than a day: its count is 0, not a number that grows with each empty answer.
            CheckUnit(h, "PVC1", Ppm, LastDay, "2520_CL2 2521_HCL 2522_CL2 2523_HCL 2524_CL2 2525_HCL", "2526_CL2 2527_HCL");
            CheckUnit(h, "PVC2", m => m == "Flow" ? " M3/H" : m == "PH" ? " pH" : m == "Temp" ? " ℃" : " ppm", LastDay,
                "2558_Flow 2559_PH 2560_COD 2561_SS 2562_Temp");
        }

        [Fact]
        public void PP4VCM1AndVCM2CountEventsOfTheirCalendarWindows()
        {
            using var h = Harness.Start();
            OpenIpcc(h);
            // PP4: the seven days up to this midnight.
            CheckUnit(h, "PP4", Ppm, tag => Between(h, tag, DateTime.Today.AddDays(-7), DateTime.Today).Count.ToString(),
                "2001_H2 2002_C7H16 2003_C7H16 2004_C7H16 2005_C7H16 2006_C3H6",
                "2007_C3H6 2008_C7H16 2009_C7H16 2010_C7H16 3001_C7H16 3002_C7H16",
                "3003_C7H16 3004_C7H16 3005_C7H16 3006_C7H16 3007_C7H16");
            // VCM1: since this midnight.
            CheckUnit(h, "VCM1", Ppm, tag => Between(h, tag, DateTime.Today, DateTime.Now).Count.ToString(),
                "2506_HCL 2507_CL2 2537_CL2 2538_HCL 2539_CL2 2540_HCL",
                "2541_CL2 2542_HCL 2543_CL2 2544_HCL 2545_CL2 2546_HCL",
                "2547_CL2 2548_CL2");
            // VCM2: the "Yes" records from yesterday's (UTC) midnight to a day ago.
            var yesterday = DateTime.UtcNow.AddDays(-1);
            CheckUnit(h, "VCM2", Ppm, tag => Between(h, tag, yesterday.Date, yesterday).Count(v => ((string)v["value"]).ToLower() == "yes").ToString(),
                "2549_HCL 2550_HCL 2551_CL2 2552_CL2 2554_HCL 2555_HCL",
                "2556_HCL 2557_HCL 2641_HCL 2642_CL2 2643_CL2 2644_HCL",
                "2645_HCL 2646_HCL");
        }

        [Fact]
        public void PP6UT2UT3AndVCM3CountFromTheEventPointItself()
        {
            using var h = Harness.Start();
            OpenIpcc(h);
            // UT2 shows the Units of the event point's records (the Server's count of the last day's); UT3 and VCM3 the newest record of the last day.
            CheckUnit(h, "UT2", Ppm, tag => Between(h, tag, DateTime.Now.AddDays(-1), DateTime.Now).Count().ToString(),
                "2512_NH3 2513_CL2 2514_HCL 2515_NH3 2516_CL2 2517_HCL", "2518_HCL 2519_CL2");
            string Newest(string tag) => ((double)Between(h, tag, DateTime.Now.AddDays(-1), DateTime.Now).Last()["value"]).ToString();
            CheckUnit(h, "UT3", m => m == "OPACITY" || m == "O2" ? " %" : m == "TEMP" ? " ℃" : m == "FLOW" ? " M/s" : " ppm", Newest,
                "2584_OPACITY 2585_Sox 2586_Nox 2587_TEMP 2588_FLOW 2589_O2", "2590_CO");
            CheckUnit(h, "VCM3", m => m == "OPACITY" ? " %" : m == "TEMP" ? " ℃" : m == "FLOW" ? " m/s" : m == "O2" ? " vol%" : " ppm", Newest,
                "2570_OPACITY 2571_SOX 2572_NOX 2573_TEMP 2574_FLOW 2575_O2",
                "2576_CO 2577_OPACITY 2578_SOX 2579_NOX 2580_TEMP 2581_FLOW",
                "2582_O2 2583_CO");

            // PP6: readings, then each point's current 0/1 state; group 2 after its button. Once loaded, no busy line.
            h.Tap("[tap] PP6");
            foreach (var (button, points) in new[] { ("", "1011_C3H6 1251_C2H4 2872_C3H6 3101_C2H4 3102_C3H6 3401_HC"),
                                                     ("DI類標籤", "3410_HC 3801_C3H6 4001_C3H6 4002_C3H6 4101_C3H6 4401_HC") })
            {
                if (button != "")
                    h.Tap(button);
                var tags = points.Split(' ').Select(p => "LY_PP6_" + p);
                Shows(h, tags.Select(t => Reading(h, t + "_PE2") + " ppm").Concat(tags.Select(t => Reading(h, t + "_PE") + " 次")).ToArray());
                Assert.DoesNotContain("[busy]", h.Phone.Screen());
            }
        }

        [Fact]
        public void PP11AndPP12PageToEachOtherAndBackToTheIpccHome()
        {
            using var h = Harness.Start();
            OpenIpcc(h);
            // Both pages show readings without units and, as counts, the event point's current state.
            string[] Rows(string points) => points.Split(' ').Select(p => p.Split('_')).SelectMany(r => new[]
            {
                r[0] + "/" + r[1], Reading(h, $"LY_PP1_{r[0]}_{r[1]}_PE2"), Reading(h, $"LY_PP1_{r[0]}_{r[1]}_PE"),
            }).ToArray();
            var page1 = Rows("3301_HCL 3302_CL2 3303_CL2 3304_HCL 3305_HCL 3306_NH3");
            var page2 = Rows("3307_NH3 3308_NH3 3309_CL2 3310_NH3 3311_NH3");

            OpenByName(h, "LYIPCCPP11Page");
            Shows(h, page1);
            h.Tap("[tap] 2");
            Assert.True(h.Phone.WaitFor("[LYIPCCPP12Page]", 10), h.Phone.Screen());
            Shows(h, page2);
            h.Tap("[tap] 上一頁");
            Assert.True(h.Phone.WaitFor("[LYIPCCPP11Page]", 10), h.Phone.Screen());
            Shows(h, page1);
            h.Tap("回IPCC首頁");
            Assert.True(h.Phone.WaitFor("[JALNOVIAHomePage]", 10), h.Phone.Screen());

            // The PP1 test page: PP1's readings without units, and no counts.
            OpenByName(h, "LYIPCCPP1testPage");
            Shows(h, page1.Where((text, i) => i % 3 != 2).ToArray());
        }

        [Fact]
        public void ChangedReadingShowsAfterThe30SecondRefresh()
        {
            using var h = Harness.Start();
            OpenIpcc(h);
            h.Tap("[tap] PVC1");
            h.Tap("[button] 2");
            Shows(h, "2527/HCL", Reading(h, "LY_PVC1_2527_HCL_PE2") + " ppm", "0 次");

            var data = h.Data;
            data["tags"].AsArray().First(t => (string)t["name"] == "LY_PVC1_2527_HCL_PE2")["values"].AsArray()
                .Add(new JsonObject { ["time"] = "*-1m", ["value"] = 2.34 });
            File.WriteAllText(h.DataFile, data.ToJsonString());

            Assert.True(h.Phone.WaitFor("2.34 ppm", 40), h.Phone.Screen());
            Shows(h, "2527/HCL", "2.34 ppm", "0 次");
        }
    }
}
