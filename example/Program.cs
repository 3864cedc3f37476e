using System;

// The game in a console: `dotnet run --project example -- [--prefs PATH]`, then one command a line.
public static class Program
{
	public static void Main(string[] args)
	{
		string prefs = "game.prefs";
		for (int i = 0; i < args.Length - 1; i++)
			if (args[i] == "--prefs") prefs = args[i + 1];
		Host host = new Host(prefs);
		host.Boot();
		Console.Write(host.Take());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
			Console.Write(host.Do(line));
			if (line.Trim() == "quit") break;
		}
	}
}
