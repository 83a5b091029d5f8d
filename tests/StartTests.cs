using Xunit;

namespace lanlaLor.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutSavedLoginTheSplashLeadsToTheLoginPage()
        {
            using var h = Harness.Start();
            // The splash shows its wait for the push handles first.
            Assert.True(h.Phone.WaitFor("權杖中，請稍後...", 30), h.Phone.Screen());
            Assert.Contains("[SplashPage]", h.Phone.Screen());
            Assert.True(h.Phone.WaitFor("請輸入員工編號", 30), h.Phone.Screen());
            var screen = h.Phone.Screen();
            Assert.Contains("[TestLoginPage]", screen);
            Assert.Contains("[entry] 請輸入密碼", screen);
            Assert.Contains("登入", screen);
        }

        [Fact]
        public void ASavedLoginOpensTheHomeMenuUntilItsTokenExpires()
        {
            using var h = Harness.Start();
            h.LogIn();

            h.Restart();
            Assert.True(h.Phone.WaitFor("[HomeMenuPage]", 30), h.Phone.Screen());
            Assert.Contains("≡", h.Phone.Screen());

            h.Restart(fromNotification: true);
            Assert.True(h.Phone.WaitFor("[AlertMessagePage]", 30), h.Phone.Screen());

            var data = h.Data;
            data["users"][0]["tokenExpiry"] = "*-1h";
            System.IO.File.WriteAllText(h.DataFile, data.ToJsonString());
            h.Restart();
            Assert.True(h.Phone.WaitFor("請輸入員工編號", 30), h.Phone.Screen());
        }
    }
}
