using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;

namespace lanlaLor.Tests
{
    /// <summary>Login, home menu, side menu and web page.</summary>
    public class ShellTests
    {
        // The entries the home menu lists, top to bottom (without 訊息列表's "N | " unread badge).
        static List<string> Entries(string screen) =>
            screen.Split('\n').Select(l => l.Trim()).Where(l => l.Contains("[item] "))
                .Select(l => Regex.Replace(l.Substring(l.IndexOf("[item] ") + 7), @"^\d+ \| ", "")).ToList();

        // The Server's menu as the home menu lists it: each entry with an icon, then its sub-entries.
        static List<string> ServerMenu(Harness h) =>
            h.Data["menu"].AsArray().SelectMany(m =>
                (string.IsNullOrEmpty((string)m["icon"]) ? new string[0] : new[] { (string)m["name"] })
                .Concat(m["sub"]?.AsArray().Select(s => (string)s["name"]) ?? new string[0])).ToList();

        // A file the app keeps on the device (the Harness puts the device folder beside the data file).
        static JsonNode DeviceFile(Harness h, string name) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(h.DeviceFolder, name)));

        [Fact]
        public void LogInListsTheServersMenuInOrderAndKeepsItInTheMItemFile()
        {
            using var h = Harness.Start();
            var screen = h.LogIn();

            Assert.Equal(ServerMenu(h), Entries(screen));
            var file = DeviceFile(h, "MItemManager.json").AsArray();
            Assert.Equal(ServerMenu(h), file.Where(m => (bool)m["IsShow"]).OrderBy(m => (int)m["Order"]).Select(m => (string)m["Name"]));
            Assert.Empty(h.Data["logs"].AsArray());
        }

        [Fact]
        public void LogInWithAnEmptyFieldOrAWrongPasswordShowsAnAlertAndSavesNoLogin()
        {
            using var h = Harness.Start();
            Assert.True(h.Phone.WaitFor("請輸入員工編號", 30), h.Phone.Screen());
            Assert.Contains("請輸入帳號與密碼", h.Tap("登入"));
            h.Phone.Do("ok");

            h.Type("請輸入員工編號", (string)h.Data["users"][0]["id"]);
            h.Type("請輸入密碼", "wrong");
            var screen = h.Tap("登入");

            Assert.Contains("[alert] 錯誤2: 身分驗證失敗 : 帳號或密碼錯誤", screen);
            Assert.Contains("[TestLoginPage]", screen);
            Assert.Null(DeviceFile(h, "LoginManager.json")["Data"]);
        }

        [Fact]
        public void MenuEntriesOpenTheirPageOrTheirLinkInTheWebPage()
        {
            using var h = Harness.Start();
            h.LogIn();

            Assert.Contains("[MsgCategorySettingPage]", h.Tap("訊息設定"));
            Assert.Contains("[HomeMenuPage]", h.Phone.Do("back"));

            var screen = h.Tap("公司網站");
            Assert.Contains("公司網站 [WebPage] ==", screen);
            Assert.Contains("[web] https://portal.example/", screen);
        }

        [Fact]
        public void RemovedEntryComesBackAtTheEndOfTheHomeMenuAlsoAfterARestart()
        {
            using var h = Harness.Start();
            h.LogIn();

            h.Phone.Do($"swipe {h.Phone.Find("訊息列表")}");
            var screen = h.Tap("trash_can.png");
            Assert.DoesNotContain("訊息列表", Entries(screen));

            Assert.Contains("[item] 訊息列表", h.Tap("新增"));
            screen = h.Tap("訊息列表");
            Assert.Contains("[HomeMenuPage]", screen);
            Assert.Equal("訊息列表", Entries(screen).Last());

            h.Restart();
            Assert.True(h.Phone.WaitFor("[HomeMenuPage]", 30), h.Phone.Screen());
            Assert.Equal(ServerMenu(h).Skip(1).Append("訊息列表"), Entries(h.Phone.Screen()));
        }

        [Fact]
        public void DraggedEntryKeepsItsPlaceAfterARestart()
        {
            using var h = Harness.Start();
            var screen = h.LogIn();
            var expected = ServerMenu(h);
            expected.Remove("公司網站");
            expected.Insert(0, "公司網站");

            screen = h.Phone.Do($"drag {h.Phone.Find("[item] 公司網站")} {h.Phone.Find("訊息列表")}");
            Assert.Equal(expected, Entries(screen));

            h.Restart();
            Assert.True(h.Phone.WaitFor("[HomeMenuPage]", 30), h.Phone.Screen());
            Assert.Equal(expected, Entries(h.Phone.Screen()));
        }

        [Fact]
        public void SideMenuShowsTheUserAndOpensASubEntryInTheDetail()
        {
            using var h = Harness.Start();
            h.LogIn();
            var user = (string)h.Data["users"][0]["id"];
            var report = h.Data["menu"].AsArray().First(m => m["sub"] != null);
            var sub = report["sub"][0];

            var screen = h.Phone.Do("menu");
            Assert.Contains(user, screen);
            foreach (var m in h.Data["menu"].AsArray())
                Assert.Contains("[tap] " + (string)m["name"], screen);
            Assert.DoesNotContain((string)sub["name"], screen);

            // The entry with sub-entries shows one open/shut image when shut and another when open.
            var entry = ((lanlaLor.ViewModels.MDPageViewModel)Application.Current.MainPage.BindingContext).MenuLevel1.Single(m => m.Name == (string)report["name"]);
            var shut = entry.ExpandImage;
            Assert.Contains("[tap] " + (string)sub["name"], h.Tap((string)report["name"]));
            Assert.NotNull(shut);
            Assert.NotEqual(shut, entry.ExpandImage);
            screen = h.Tap((string)sub["name"]);
            Assert.Contains($"{(string)sub["name"]} [WebPage] ==", screen);
            Assert.Contains("[web] " + (string)sub["link"], screen);
            Assert.Contains("[HomeMenuPage]", h.Phone.Do("back"));
        }

        [Fact]
        public void FiveTapsOnTheVersionTurnItRedAndTheNextLoginSendsTheLog()
        {
            using var h = Harness.Start();
            Assert.True(h.Phone.WaitFor("請輸入員工編號", 30), h.Phone.Screen());
            for (int i = 0; i < 5; i++)
                h.Tap("[tap x5]");

            var page = (ContentPage)Application.Current.MainPage;
            var version = ((Grid)page.Content).Children.OfType<Label>().Single();
            Assert.Equal(Color.Red, version.TextColor);

            h.LogIn();
            var log = h.Data["logs"].AsArray().Single();
            Assert.Contains((string)h.Data["users"][0]["id"], (string)log["httpRequestLog"]);
            Assert.False(string.IsNullOrEmpty((string)log["localHandler"]));
        }
    }
}
