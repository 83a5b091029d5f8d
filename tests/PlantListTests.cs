using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace lanlaLor.Tests
{
    /// <summary>The DorleDor and JWNaOH plant list pages.</summary>
    public class PlantListTests
    {
        // 仁武台麗朗廠 opens DorleDorHomePage; each tile's list shows every tag of its area's lists.
        [Fact]
        public void DorleDorTilesListTheirTags()
        {
            using var h = Harness.Start();
            h.LogIn();
            var screen = h.Tap("仁武台麗朗廠");
            Assert.Contains("[DorleDorHomePage]", screen);
            var tiles = new (string Tile, string Page, string Area)[]
            {
                ("DMF重合", "DorleDorDMFPolyPage", "DorleDorDMFPoly"),
                ("DMF回收A套", "DorleDorDMFDistillAPage", "DorleDorDMFDistillA"),
                ("DMF回收B套", "DorleDorDMFDistillBPage", "DorleDorDMFDistillB"),
                ("DMSO重合", "DorleDorDMSOPolyPage", "DorleDorDMSOPoly"),
                ("DMSO紡絲", "DorleDorDMSOSpinPage", "DorleDorDMSOSpin"),
                ("原物料存量", "DorleDorRawMaterInventPage", "DorleDorRawMaterInvent"),
            };
            foreach (var (tile, page, area) in tiles)
            {
                screen = h.Tap(tile);
                Assert.Contains($"[{page}]", screen);
                AssertRows(h, screen, area, withDescriptor: true);
                h.Phone.Do("back");
            }
        }

        // A changed value shows after the next 30 s refresh; a list left stops refreshing.
        [Fact]
        public void DMFPolyRefreshesEveryThirtySecondsUntilLeft()
        {
            using var h = Harness.Start();
            h.LogIn();
            // The historian does not know the first AI tag: it keeps a row of its own, so the
            // others' values land on their own rows.
            var tags = Lists(h, "DorleDorDMFPoly").Count();
            var data = h.Data;
            data["tags"].AsArray().First(t => (string)t["name"] == "DMFP-TI-301.PV")["server"] = "UNKNOWN";
            File.WriteAllText(h.DataFile, data.ToJsonString());
            h.Tap("仁武台麗朗廠");
            using var requests = new PiRequests("historian.example");
            // Opened and left: this page's timer must stop.
            h.Tap("DMF重合");
            h.Phone.Do("back");
            var left = requests.Count;

            // Opened again: its first load, then one refresh with the changed values.
            var screen = h.Tap("DMF重合");
            Assert.Contains("| Run |", Row(screen, "DMFP-P301.ST"));
            Row(screen, "DMFP-TI-301.PV");
            data = h.Data;
            Add(data, "DMFP-P301.ST", "Stop");
            Add(data, "DMFP-PI-301.PV", 77.5);
            File.WriteAllText(h.DataFile, data.ToJsonString());
            Assert.True(h.Phone.WaitFor("| Stop |", 40), h.Phone.Screen());
            screen = h.Phone.Do("screen");
            Assert.Contains("| Stop |", Row(screen, "DMFP-P301.ST"));
            Assert.Contains("| 77.50 |", Row(screen, "DMFP-PI-301.PV"));
            // The left page's timer (due first) asked nothing: only the shown page's two passes of
            // point lookups, one per tag each.
            Assert.Equal(2 * tags, requests.Count - left);
        }

        // 仁武鹼廠 opens JWNaOHHomePage; its two lists show their tags, and a tap opens the tag's trend.
        [Fact]
        public void JWNaOHListsShowTagsAndOpenTrend()
        {
            using var h = Harness.Start();
            h.LogIn();
            var screen = h.Tap("仁武鹼廠");
            Assert.Contains("[JWNaOHHomePage]", screen);
            screen = h.Tap("片鹼加熱爐");
            Assert.Contains("[JWNaOHFlakeBurnerPage]", screen);
            AssertRows(h, screen, "JWNaOHFlakeBurner", withDescriptor: false);
            h.Phone.Do("back");
            screen = h.Tap("成品儲槽");
            Assert.Contains("[JWNaOHProductTankPage]", screen);
            AssertRows(h, screen, "JWNaOHProductTank", withDescriptor: false);
            screen = h.Tap("NAOH-TK-LI-802.PV");
            Assert.Contains("[JWNaOHTrendPage]", screen);
            Assert.Contains("[chart] NAOH-TK-LI-802.PV", screen);
        }

        // Every tag of the area's AI (and DI) lists has one row with its descriptor, current value and time
        // (the value's UTC time + 8 h), sorted by name.
        static void AssertRows(Harness h, string screen, string area, bool withDescriptor)
        {
            var names = new List<string>();
            foreach (var tag in Lists(h, area))
            {
                var row = Row(screen, (string)tag["name"]);
                var (hoursAgo, value) = Current(tag);
                var text = value.GetValueKind() == System.Text.Json.JsonValueKind.Number
                    ? value.GetValue<double>().ToString("0.00") : (string)value;
                Assert.Contains($"| {text} |", row);
                if (withDescriptor)
                    Assert.Contains($"| {(string)tag["descriptor"]} |", row);
                var time = DateTime.ParseExact(row.Split('|').Last().Trim(), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                Assert.InRange((DateTime.UtcNow.AddHours(8 - hoursAgo) - time).TotalSeconds, -5, 60);
                names.Add((string)tag["name"]);
            }
            var shown = screen.Split('\n').Where(l => l.Contains("[row]")).Select(l => names.First(n => l.Contains($"| {n} |"))).ToList();
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture).ToList(), shown);
        }

        static string Row(string screen, string name)
        {
            var row = screen.Split('\n').FirstOrDefault(l => l.Contains("[row]") && l.Contains($"| {name} |"));
            Assert.True(row != null, $"no row of {name}:\n{screen}");
            return row;
        }

        // The data file's tags named by the area's tag lists (GetAll<area>AITags, GetAll<area>DITags).
        static IEnumerable<JsonNode> Lists(Harness h, string area)
        {
            var data = h.Data;
            var tags = data["tags"].AsArray();
            foreach (var kind in new[] { "AI", "DI" })
            {
                var list = data["tagLists"][$"GetAll{area}{kind}Tags"];
                if (list == null)
                    continue;
                foreach (var entry in list.AsArray())
                    yield return tags.First(t => (string)t["server"] == (string)entry["server"] && (string)t["name"] == (string)entry["tag"]);
            }
        }

        // The newest recorded value ("*-Nh" / "*-Nm", counted back from the Server's now).
        static (double HoursAgo, JsonNode Value) Current(JsonNode tag) =>
            tag["values"].AsArray().Select(v =>
            {
                var m = Regex.Match((string)v["time"], @"^\*(?:-(\d+(?:\.\d+)?)([hm]))?$");
                Assert.True(m.Success, "unexpected time in the data file: " + v["time"]);
                var n = m.Groups[1].Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
                return (HoursAgo: m.Groups[2].Value == "m" ? n / 60 : n, Value: v["value"]);
            }).OrderBy(v => v.HoursAgo).First();

        static void Add(JsonNode data, string tag, JsonNode value) =>
            data["tags"].AsArray().First(t => (string)t["name"] == tag)["values"].AsArray()
                .Add(new JsonObject { ["time"] = "*", ["value"] = value });

        // Counts the app's PI point lookups (points?path=) sent to one host, through .NET's HTTP diagnostics.
        sealed class PiRequests : IDisposable, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            readonly string host;
            readonly List<IDisposable> subscriptions = new List<IDisposable>();
            int count;

            public PiRequests(string host)
            {
                this.host = host;
                subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
            }

            public int Count => count;

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    lock (subscriptions)
                        subscriptions.Add(listener.Subscribe(this, (name, a, b) => true));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key != "System.Net.Http.HttpRequestOut.Start")
                    return;
                var request = e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) as HttpRequestMessage;
                if (request?.RequestUri?.Host == host && request.RequestUri.AbsolutePath.EndsWith("/points"))
                    System.Threading.Interlocked.Increment(ref count);
            }

            public void OnError(Exception error) { }
            public void OnCompleted() { }

            public void Dispose()
            {
                lock (subscriptions)
                    subscriptions.ForEach(s => s.Dispose());
            }
        }
    }
}
