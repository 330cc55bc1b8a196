// Stand-in for the drama server: dotnet run --project stubs/Server [-- PORT]
int port = args.Length > 0 ? int.Parse(args[0]) : 8411;
new DramaServer(AppContext.BaseDirectory).Start(port);
Console.WriteLine("drama server stand-in on http://127.0.0.1:" + port + "/");
Thread.Sleep(Timeout.Infinite);
