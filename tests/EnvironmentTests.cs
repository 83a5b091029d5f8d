using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace lanlaLor.Tests
{
    /// <summary>環境監控 -> 仁武廠區 -> CEMS stacks and CWMS discharge points, with their readings.</summary>
    public class EnvironmentTests
    {
        static readonly (string Item, string Unit)[] CemsItems =
            { ("OPACITY", " %"), ("TEMP", " ℃"), ("FLOW", " Nm3/hr"), ("SOx", " PPM"), ("NOx", " PPM"), ("O2", " %") };

        static readonly (string Item, string Unit)[] CwmsItems =
            { ("FLOW", " m3/hr"), ("SS", " mg/L"), ("COD", " mg/L"), ("PH", ""), ("TEMP", " ℃"), ("COND", " umho/cm") };

        // The tag's newest recorded value in the Server's data (a number or a status), as the page shows it.
        static string Reading(Harness h, string tag, string unit)
        {
            var values = h.Data["tags"].AsArray().First(t => (string)t["name"] == tag)["values"].AsArray();
            var value = values[values.Count - 1]["value"];
            return (value.GetValueKind() == JsonValueKind.Number ? ((double)value).ToString("0.00") : (string)value) + unit;
        }

        static void OpenSite(Harness h, string system)
        {
            h.LogIn();
            h.Tap("環境監控");
            Assert.True(h.Phone.WaitFor("仁武廠區", 10), h.Phone.Screen());
            h.Tap("仁武廠區");
            Assert.True(h.Phone.WaitFor(system, 10), h.Phone.Screen());
            h.Tap(system);
        }

        // Opens each point from its hub tile and checks its six readings, then goes back to the hub.
        static void CheckPoints(Harness h, string hub, (string Tile, string TagPrefix)[] points, (string Item, string Unit)[] items)
        {
            foreach (var (tile, prefix) in points)
            {
                Assert.True(h.Phone.WaitFor($"[{hub}]", 10), h.Phone.Screen());
                h.Tap(tile);
                var first = Reading(h, $"{prefix}-{items[0].Item}-PV", items[0].Unit);
                Assert.True(h.Phone.WaitFor(first, 15), $"{tile}: no '{first}'\n{h.Phone.Screen()}");
                var screen = h.Phone.Screen();
                foreach (var (item, unit) in items)
                    Assert.Contains(Reading(h, $"{prefix}-{item}-PV", unit), screen);
                h.Phone.Do("back");
            }
        }

        [Fact]
        public void CemsStacksShowTheirSixReadingsWithUnits()
        {
            using var h = Harness.Start();
            OpenSite(h, "CEMS");
            CheckPoints(h, "VALMETIXHomePage", new[]
            {
                ("JP-1", "JUT-CEMS-JP1"), ("JP-3", "JUT-CEMS-JP3"), ("JP-4", "JUT-CEMS-JP4"), ("JP-5", "JUT-CEMS-JP5"),
            }, CemsItems);
        }

        [Fact]
        public void CwmsPointsShowTheirSixReadings()
        {
            using var h = Harness.Start();
            OpenSite(h, "CWMS");
            CheckPoints(h, "JWCWMSHomePage", new[]
            {
                ("D01", "JUT-CWMS-D01"), ("D02", "JUT-CWMS-D02"), ("D03-20", "JHCFC-CWMS-D03-20"),
                ("D03-45", "JHCFC-CWMS-D03-45"), ("D04", "JUT-CWMS-D04"),
            }, CwmsItems);
        }

        [Fact]
        public void ChangedValueShowsAfterThe30SecondRefresh()
        {
            using var h = Harness.Start();
            OpenSite(h, "CEMS");
            Assert.True(h.Phone.WaitFor("[VALMETIXHomePage]", 10), h.Phone.Screen());
            h.Tap("JP-5");
            Assert.True(h.Phone.WaitFor(Reading(h, "JUT-CEMS-JP5-NOx-PV", " PPM"), 15), h.Phone.Screen());

            var data = h.Data;
            var tag = data["tags"].AsArray().First(t => (string)t["name"] == "JUT-CEMS-JP5-NOx-PV");
            tag["values"].AsArray().Add(new JsonObject { ["time"] = "*", ["value"] = 88.888 });
            File.WriteAllText(h.DataFile, data.ToJsonString());

            Assert.False(h.Phone.WaitFor("88.89 PPM", 5), "shown before the refresh");
            Assert.True(h.Phone.WaitFor("88.89 PPM", 35), h.Phone.Screen());
        }
    }
}
