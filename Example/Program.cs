using System;

/// <summary>
/// Starts the game: dotnet run --project Example -- DATA_DIR &lt; commands.txt
/// </summary>
public static class Program
{
	public static int Main (string[] args)
	{
		if (args.Length != 1) {
			Console.Error.WriteLine ("usage: dotnet run --project Example -- DATA_DIR < commands.txt");
			return 2;
		}
		Host host = new Host (args[0]);
		string line;
		while ((line = Console.ReadLine ()) != null && host.Run (line)) {
		}
		host.Quit ();
		return 0;
	}
}
