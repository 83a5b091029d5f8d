using System;
using System.IO;
using System.Text.Json.Nodes;
using Device;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lanlaLor.Tests
{
    /// <summary>
    /// One test's world: a Server stand-in on its own copy of the data file, and the real App on a fresh Device.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        // The test run's SSL_CERT_FILE (tests/test.runsettings) names this file; the Server writes it.
        const string CaFile = "/tmp/lanlalor-test/ca.pem";

        readonly ServerHost server;

        public string DataFile { get; }
        public string DeviceFolder { get; }
        public Phone Phone { get; private set; }

        Harness(bool fromNotification)
        {
            var work = Path.Combine(Path.GetTempPath(), "lanlalor-test", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            DataFile = Path.Combine(work, "data.json");
            File.Copy(Path.Combine(RepoRoot(), "stubs", "Server", "data.json"), DataFile);
            DeviceFolder = Path.Combine(work, "device");
            server = ServerHost.Start(DataFile, CaFile);
            Phone = StartPhone(fromNotification);
        }

        public static Harness Start(bool fromNotification = false) => new Harness(fromNotification);

        Phone StartPhone(bool fromNotification) => Phone.Start(new PhoneOptions
        {
            DataFolder = DeviceFolder,
            ProxyUri = server.ProxyUri,
            FromNotification = fromNotification,
        });

        /// <summary>Quits the app and starts it again on the same device folder and Server.</summary>
        public void Restart(bool fromNotification = false)
        {
            Phone.Dispose();
            Phone = StartPhone(fromNotification);
        }

        /// <summary>Taps the first element whose screen line contains the text.</summary>
        public string Tap(string text)
        {
            int n = Phone.Find(text);
            Assert.True(n > 0, $"no '{text}' on the screen:\n{Phone.Screen()}");
            return Phone.Do($"tap {n}");
        }

        /// <summary>Types into the numbered element whose line contains the text (an entry's placeholder).</summary>
        public string Type(string text, string value)
        {
            int n = Phone.Find(text);
            Assert.True(n > 0, $"no '{text}' on the screen:\n{Phone.Screen()}");
            return Phone.Do($"type {n} {value}");
        }

        public JsonNode Data => JsonNode.Parse(File.ReadAllText(DataFile));

        /// <summary>Logs in from the login page with the data file's first user and waits for the home menu.</summary>
        public string LogIn()
        {
            var user = Data["users"][0];
            Assert.True(Phone.WaitFor("請輸入員工編號", 30), Phone.Screen());
            Type("請輸入員工編號", (string)user["id"]);
            Type("請輸入密碼", (string)user["password"]);
            Tap("登入");
            Assert.True(Phone.WaitFor("valmerel RTPMS", 30), Phone.Screen());
            return Phone.Screen();
        }

        static string RepoRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "lanlaLor.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            Phone.Dispose();
            server.Dispose();
            Directory.Delete(Path.GetDirectoryName(DataFile), true);
        }
    }
}
