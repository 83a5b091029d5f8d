// Stand-in for the PI Web API, tag-list API and app backend servers, reached as the app reaches
// them: through an HTTP proxy whose CONNECT tunnels all end at this Server's own HTTPS port, which
// answers every host name with a certificate from its own CA. Binds 127.0.0.1 only.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public sealed class ServerHost : IDisposable
    {
        readonly WebApplication app;
        readonly TcpListener proxy;
        readonly int httpsPort;
        readonly CancellationTokenSource stop = new CancellationTokenSource();

        /// <summary>The HTTP proxy to give the app (HttpClient.DefaultProxy or HTTPS_PROXY).</summary>
        public Uri ProxyUri { get; }

        ServerHost(WebApplication app, int httpsPort, TcpListener proxy)
        {
            this.app = app;
            this.httpsPort = httpsPort;
            this.proxy = proxy;
            ProxyUri = new Uri($"http://127.0.0.1:{((IPEndPoint)proxy.LocalEndpoint).Port}");
            _ = AcceptAsync();
        }

        /// <summary>Starts the Server on the data file; writes the CA first when caFile (and its .key) are missing. proxyPort 0 = a free port.</summary>
        public static ServerHost Start(string dataFile, string caFile, int proxyPort = 0)
        {
            var store = new DataStore(dataFile);
            CertificateAuthority ca = CertificateAuthority.LoadOrCreate(caFile);

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.AspNetCore.Server.Kestrel", LogLevel.Error);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0, listen =>
                listen.UseHttps(new HttpsConnectionAdapterOptions { ServerCertificateSelector = (_, name) => ca.For(name) })));
            WebApplication app = builder.Build();
            PiWebApi.Map(app, store);
            TagListApi.Map(app, store);
            Backend.Map(app, store);
            app.StartAsync().GetAwaiter().GetResult();
            int httpsPort = new Uri(app.Urls.First()).Port;

            var proxy = new TcpListener(IPAddress.Loopback, proxyPort);
            proxy.Start();
            return new ServerHost(app, httpsPort, proxy);
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        internal void WaitForShutdown() => app.Lifetime.ApplicationStopping.WaitHandle.WaitOne();

        public void Dispose()
        {
            stop.Cancel();
            proxy.Stop();
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        async Task AcceptAsync()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await proxy.AcceptTcpClientAsync(stop.Token);
                }
                catch (Exception) when (stop.IsCancellationRequested)
                {
                    return;
                }
                _ = TunnelAsync(client);
            }
        }

        // Reads the proxy request's head; CONNECT <host>:<port> is tunnelled to the HTTPS port,
        // whatever the host; anything else is refused.
        async Task TunnelAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream down = client.GetStream();
                    var head = new List<byte>();
                    var one = new byte[1];
                    while (head.Count < 16384 && !(head.Count >= 4 && head[^4] == '\r' && head[^3] == '\n' && head[^2] == '\r' && head[^1] == '\n'))
                    {
                        if (await down.ReadAsync(one, stop.Token) == 0)
                        {
                            return;
                        }
                        head.Add(one[0]);
                    }
                    string[] line = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n")[0].Split(' ');
                    if (line.Length < 2 || !line[0].Equals("CONNECT", StringComparison.OrdinalIgnoreCase))
                    {
                        await down.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 405 Method Not Allowed\r\nAllow: CONNECT\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"), stop.Token);
                        return;
                    }
                    using var server = new TcpClient();
                    await server.ConnectAsync(IPAddress.Loopback, httpsPort, stop.Token);
                    NetworkStream up = server.GetStream();
                    await down.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"), stop.Token);
                    await Task.WhenAny(down.CopyToAsync(up, stop.Token), up.CopyToAsync(down, stop.Token));
                }
                catch (Exception) when (stop.IsCancellationRequested)
                {
                }
                catch (IOException)
                {
                }
                catch (SocketException)
                {
                }
            }
        }
    }
}
