// Stand-in for the phone, as a console: starts the app on the renderer-less Xamarin.Forms platform with its push
// services, prints the screen when the page on show changes, and runs the touches typed on standard input.
//   dotnet run --project stubs/Device -- --proxy http://127.0.0.1:8866 [--data-folder DIR] [--from-notification]
using System;
using System.Threading;

namespace Device
{
    static class Program
    {
        static int Main(string[] args)
        {
            var options = new PhoneOptions();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--proxy" when i + 1 < args.Length:
                        options.ProxyUri = new Uri(args[++i]);
                        break;
                    case "--data-folder" when i + 1 < args.Length:
                        options.DataFolder = args[++i];
                        break;
                    case "--from-notification":
                        options.FromNotification = true;
                        break;
                    default:
                        Console.Error.WriteLine("usage: Device [--proxy URL] [--data-folder DIR] [--from-notification]");
                        return 2;
                }
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;

            var gate = new object();
            var phone = Phone.Start(options);
            var shown = phone.ChangeKey();
            Console.WriteLine(phone.Screen());

            var watcher = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(200);
                    lock (gate)
                    {
                        try
                        {
                            if (phone.ChangeKey() == shown)
                                continue;
                            phone.Settle(5000);
                            shown = phone.ChangeKey();
                            Console.WriteLine(phone.Screen());
                        }
                        catch (ObjectDisposedException)
                        {
                            return;
                        }
                        catch (TimeoutException)
                        {
                            Console.WriteLine("[the app does not answer]");
                        }
                    }
                }
            }) { IsBackground = true };
            watcher.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                if (line.Trim() == "")
                    continue;
                lock (gate)
                {
                    Console.WriteLine(phone.Do(line));
                    shown = phone.ChangeKey();
                }
            }
            phone.Dispose();
            return 0;
        }
    }
}
