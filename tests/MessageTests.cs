using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace lanlaLor.Tests
{
    /// <summary>訊息列表 (list, read flags, filter, trend link) and 訊息設定 (subscriptions).</summary>
    public class MessageTests
    {
        // One message row of the screen: "N [row] yyyy-MM-dd HH:mm:ss | 已讀/未讀 | text".
        record Row(int Number, DateTime Time, bool Read, string Text);

        static List<Row> Rows(string screen) =>
            Regex.Matches(screen, @"^(\d+) \[row\] (\S+ \S+) \| (已讀|未讀) \| (.*)$", RegexOptions.Multiline)
                .Select(m => new Row(int.Parse(m.Groups[1].Value),
                    DateTime.ParseExact(m.Groups[2].Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    m.Groups[3].Value == "已讀", m.Groups[4].Value.Trim()))
                .ToList();

        // The data file's messages, newest first, with their local times (the data file writes them as "*-Xh").
        static List<(string Id, DateTime Time, string Text, bool Read, string Tag)> Messages(Harness h)
        {
            var now = DateTime.Now;
            return h.Data["messages"].AsArray()
                .Select(m => ((string)m["id"], now.AddHours(-double.Parse(Regex.Match((string)m["time"], @"^\*-([\d.]+)h$").Groups[1].Value, CultureInfo.InvariantCulture)),
                    (string)m["content"], (bool)m["read"], (string)m["piTag"] ?? ""))
                .OrderByDescending(m => m.Item2)
                .ToList();
        }

        static bool Near(DateTime a, DateTime b) => Math.Abs((a - b).TotalMinutes) < 2;

        static string OpenList(Harness h)
        {
            h.LogIn();
            h.Tap("訊息列表");
            Assert.True(h.Phone.WaitFor("[row]", 15), h.Phone.Screen());
            return h.Phone.Screen();
        }

        static void AssertShows(IList<(string Id, DateTime Time, string Text, bool Read, string Tag)> expected, List<Row> rows)
        {
            Assert.Equal(expected.Count, rows.Count);
            for (int i = 0; i < rows.Count; i++)
            {
                Assert.Equal(expected[i].Text, rows[i].Text);
                Assert.True(Near(expected[i].Time, rows[i].Time), $"row {i}: {rows[i].Time} for {expected[i].Time}");
            }
        }

        [Fact]
        public void ListShowsNewest20ThenLoadsMoreAndRefreshes()
        {
            using var h = Harness.Start();
            var rows = Rows(OpenList(h));
            var messages = Messages(h);
            AssertShows(messages.Take(20).ToList(), rows);

            rows = Rows(h.Phone.Do($"scroll {rows.Last().Number}"));
            AssertShows(messages.Take(40).ToList(), rows);

            var data = h.Data;
            data["messages"].AsArray().Add(new JsonObject { ["id"] = "2001", ["time"] = "*-0.1h", ["content"] = "新的訊息", ["read"] = false });
            File.WriteAllText(h.DataFile, data.ToJsonString());
            rows = Rows(h.Phone.Do($"refresh {rows.First().Number}"));
            AssertShows(Messages(h).Take(20).ToList(), rows);
            Assert.Equal("新的訊息", rows[0].Text);
        }

        [Fact]
        public void TappingOneMarksItReadAndMarkAllMarksEveryLoadedOne()
        {
            using var h = Harness.Start();
            var messages = Messages(h);
            // The home menu's 訊息列表 shows the unread count as its badge.
            int unread = messages.Count(m => !m.Read);
            h.LogIn();
            Assert.True(h.Phone.WaitFor($"[item] {unread} | 訊息列表", 15), h.Phone.Screen());
            h.Tap("訊息列表");
            Assert.True(h.Phone.WaitFor("[row]", 15), h.Phone.Screen());
            var rows = Rows(h.Phone.Screen());
            // An unread message that names no tag, so the list stays on show.
            int index = messages.FindIndex(m => !m.Read && m.Tag == "" && !m.Text.Contains(':'));
            var one = messages[index];

            rows = Rows(h.Phone.Do($"tap {rows[index].Number}"));
            Assert.True(rows[index].Read);
            Assert.Equal(messages.Take(20).Select((m, i) => i == index || m.Read), rows.Select(r => r.Read));
            var read = Messages(h).ToDictionary(m => m.Id, m => m.Read);
            Assert.True(read[one.Id]);
            Assert.Equal(messages.Count(m => m.Read) + 1, read.Values.Count(r => r));
            Assert.Contains($"[item] {unread - 1} | 訊息列表", h.Phone.Do("back"));

            h.Tap("訊息列表");
            Assert.True(h.Phone.WaitFor("[row]", 15), h.Phone.Screen());
            rows = Rows(h.Tap("全部已讀"));
            Assert.All(rows, r => Assert.True(r.Read));
            read = Messages(h).ToDictionary(m => m.Id, m => m.Read);
            Assert.All(messages.Take(20), m => Assert.True(read[m.Id], m.Id));
            Assert.All(messages.Skip(20), m => Assert.Equal(m.Read, read[m.Id]));
        }

        [Fact]
        public void FilterShowsOnlyTheRangeAndKeyword()
        {
            using var h = Harness.Start();
            OpenList(h);
            h.Tap("篩選");
            Assert.True(h.Phone.WaitFor("[AlertConditionPage]", 10), h.Phone.Screen());
            var begin = DateTime.Today.AddDays(-6);
            var end = DateTime.Today.AddDays(-2);
            var screen = h.Phone.Screen();
            var dates = Regex.Matches(screen, @"^(\d+) \[date\]", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            h.Phone.Do($"date {dates[0]} {begin:yyyy-MM-dd}");
            h.Phone.Do($"date {dates[1]} {end:yyyy-MM-dd}");
            h.Type("請輸入關鍵字", "JP-1");
            h.Tap("搜尋");
            Assert.True(h.Phone.WaitFor("[AlertMessagePage]", 10), h.Phone.Screen());

            var expected = Messages(h).Where(m => m.Text.Contains("JP-1") && m.Time >= begin && m.Time < end.AddDays(1)).ToList();
            Assert.NotEmpty(expected);
            AssertShows(expected, Rows(h.Phone.Screen()));
        }

        [Fact]
        public void RecordOpensTheTrendOfItsTag()
        {
            using var h = Harness.Start();
            var rows = Rows(OpenList(h));

            // The newest record with a PI tag (and its plant).
            var tagged = Messages(h).First(m => m.Tag != "" && !m.Tag.Contains(','));
            var screen = h.Phone.Do($"tap {rows.First(r => r.Text == tagged.Text).Number}");
            Assert.True(h.Phone.WaitFor("[HistoricaltrendPage]", 10), screen);
            Assert.True(h.Phone.WaitFor($"[series] {tagged.Tag}: ", 15), h.Phone.Screen());
            Assert.DoesNotContain(": 0 points", h.Phone.Screen());

            // A record whose text names the tag: "...:JUT-...=..." is a tag on jwrtpms.
            h.Phone.Do("back");
            Assert.True(h.Phone.WaitFor("[AlertMessagePage]", 10), h.Phone.Screen());
            var named = Rows(h.Phone.Screen()).First(r => Regex.IsMatch(r.Text, @":J[^=]*="));
            var tag = Regex.Match(named.Text, @":([^=]*)=").Groups[1].Value;
            h.Phone.Do($"tap {named.Number}");
            Assert.True(h.Phone.WaitFor($"[series] {tag}: ", 15), h.Phone.Screen());
            Assert.DoesNotContain(": 0 points", h.Phone.Screen());
        }

        // 訊息設定 -> 仁武廠區 / 仁武台麗朗廠 / 環保超限 -> 搜尋.
        static string OpenSubscriptions(Harness h)
        {
            h.LogIn();
            h.Tap("訊息設定");
            Assert.True(h.Phone.WaitFor("[MsgCategorySettingPage]", 10), h.Phone.Screen());
            h.Phone.Do($"pick {h.Phone.Find("仁武廠區")} 仁武廠區");
            h.Phone.Do($"pick {h.Phone.Find("仁武台麗朗廠")} 仁武台麗朗廠");
            Assert.True(h.Phone.WaitFor("環保超限", 10), h.Phone.Screen());
            h.Phone.Do($"pick {h.Phone.Find("環保超限")} 環保超限");
            h.Tap("搜尋");
            Assert.True(h.Phone.WaitFor("[MsgCategorySubscriptionPage]", 10), h.Phone.Screen());
            return h.Phone.Screen();
        }

        // Each subscription on the screen: its name and whether its box is checked.
        static List<(string Name, bool On, int Box)> Switches(string screen)
        {
            var lines = screen.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
            var result = new List<(string, bool, int)>();
            for (int i = 0; i + 1 < lines.Count; i++)
            {
                var item = Regex.Match(lines[i], @"^\d+ \[item\] .* \| (.*)$");
                var box = Regex.Match(lines[i + 1], @"^(\d+) \[(x| )\]$");
                if (item.Success && box.Success)
                    result.Add((item.Groups[1].Value, box.Groups[2].Value == "x", int.Parse(box.Groups[1].Value)));
            }
            return result;
        }

        static Dictionary<string, bool> Enabled(Harness h) =>
            h.Data["subscriptions"].AsArray().ToDictionary(s => (string)s["name"], s => (bool)s["enabled"]);

        [Fact]
        public void SettingsListTheCategorysSubscriptions()
        {
            using var h = Harness.Start();
            var shown = Switches(OpenSubscriptions(h));
            var expected = h.Data["subscriptions"].AsArray()
                .Where(s => (string)s["plant"] == "JWRTPMS" && (string)s["category"] == "ENV")
                .Select(s => ((string)s["name"], (bool)s["enabled"])).ToList();
            Assert.Equal(expected, shown.Select(s => (s.Name, s.On)));
        }

        [Fact]
        public void SubscriptionChangesAreSavedAndAFailingSaveShowsTheError()
        {
            using var h = Harness.Start();
            var shown = Switches(OpenSubscriptions(h));
            var first = shown.First(s => s.On);

            var screen = h.Phone.Do($"toggle {first.Box}");
            Assert.False(Switches(screen).First(s => s.Name == first.Name).On);
            screen = h.Tap("全選");
            Assert.All(Switches(screen), s => Assert.True(s.On));
            screen = h.Tap("全不選");
            Assert.All(Switches(screen), s => Assert.False(s.On));

            var last = shown.Last();
            screen = h.Phone.Do($"type {h.Phone.Find("[search]")} {last.Name.Substring(0, 8)}");
            Assert.Equal(new[] { last.Name }, Switches(screen).Select(s => s.Name));
            h.Phone.Do($"toggle {Switches(screen)[0].Box}");
            h.Tap("完成");
            Assert.True(h.Phone.WaitFor("訊息訂閱更新成功", 10), h.Phone.Screen());
            h.Phone.Do("ok");
            var enabled = Enabled(h);
            Assert.All(shown, s => Assert.Equal(s.Name == last.Name, enabled[s.Name]));

            // The Server no longer knows its code: the save fails with the Server's message.
            h.Phone.Do($"toggle {Switches(h.Phone.Screen())[0].Box}");
            var data = h.Data;
            var subscription = data["subscriptions"].AsArray().First(s => (string)s["name"] == last.Name);
            var removed = (string)subscription["code"];
            subscription["code"] = "X" + removed;
            File.WriteAllText(h.DataFile, data.ToJsonString());
            h.Tap("完成");
            Assert.True(h.Phone.WaitFor($"訊息訂閱更新失敗 : 查無訊息代碼: {removed}", 10), h.Phone.Screen());

            // After the filter is cleared each toggle counts once: checking every box one by one offers 全不選.
            h.Phone.Do("ok");
            screen = h.Phone.Do($"type {h.Phone.Find("[search]")} ");
            Assert.Equal(shown.Select(s => s.Name), Switches(screen).Select(s => s.Name));
            foreach (var s in Switches(screen))
                screen = h.Phone.Do($"toggle {s.Box}");
            Assert.All(Switches(screen), s => Assert.True(s.On));
            Assert.Contains("[tap] 全不選", screen);
        }
    }
}
