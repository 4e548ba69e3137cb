// The start: `dotnet run --project host [commands-file]`; commands come one a line from the file or standard input.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		GameHost host = new GameHost(Environment.GetEnvironmentVariable("TYCOON_DATA_DIR") ?? "save");
		Console.Write(host.start());
		for (string line = input.ReadLine(); line != null && !host.IsQuit; line = input.ReadLine())
		{
			Console.Write(host.command(line));
		}
		if (!host.IsQuit)
		{
			Console.Write(host.command("quit"));
		}
		return 0;
	}
}
