// The start: loads the first scene ("Intro"), then runs frames as the typed commands ask. Everything the game logs,
// plays or opens is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads the command options, then runs one command per input line until the input ends or a quit
/// command arrives.
/// </summary>
public static class Program
{
	const string Usage =
		"usage: player [--data DIR] [--offline] [FILE]\n" +
		"commands: tap NAME | down X Y | move X Y | up X Y | type TEXT | wait SECONDS | pause | show | quit";

	public static int Main(string[] args)
	{
		TextReader input = Console.In;
		for (int i = 0; i < args.Length; i++)
		{
			// An option other than --offline or --help that is not a --data followed by a value is
			// taken as the command file, so the last such argument wins.
			if (args[i] == "--data" && i + 1 < args.Length) Host.DataPath = Path.GetFullPath(args[++i]);
			else if (args[i] == "--offline") Host.Online = false;
			else if (args[i] == "--help" || args[i] == "-h") { Console.WriteLine(Usage); return 0; }
			else input = new StreamReader(args[i]);
		}
		Host.Boot("Intro");
		UnityEngine.Random.seed = Environment.TickCount;
		// One frame runs before any command, so the first scene has started when the first line is
		// read.
		Host.Frame();
		for (string line; (line = input.ReadLine()) != null;)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Run(line)) break;
		}
		Host.Quit();
		return 0;
	}

	static bool Run(string line)
	{
		// Splits at the first space only: "type hello world" gives the command "type" and the text
		// "hello world".
		string[] parts = line.Split(new[] { ' ' }, 2);
		string rest = parts.Length > 1 ? parts[1].Trim() : "";
		// Only a number that fails to parse is caught here; the usage text is printed and reading
		// goes on.
		try
		{
			switch (parts[0])
			{
				case "tap":
					List<GameObject> found = Host.FindActive(rest);
					// A tap goes ahead only when exactly one active object has that name.
					if (found.Count == 1) Host.Tap(found[0]);
					else if (found.Count == 0) Console.WriteLine("no active object " + rest);
					else Console.WriteLine(rest + " is ambiguous: " + string.Join(", ", found.ConvertAll(Host.PathOf)));
					break;
				case "down": Point(rest, Input.MouseDown); break;
				case "move": Point(rest, Input.MouseMove); break;
				case "up": Point(rest, Input.MouseUp); break;
				case "type":
					// The two characters backslash and b become one backspace character.
					Input.Type(rest.Replace("\\b", "\b"));
					Host.Frames(2);
					break;
				case "wait": Host.Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "pause": Host.Pause(); break;
				case "show": Console.WriteLine(Host.Show()); break;
				case "quit": return false;
				default: Console.WriteLine(Usage); break;
			}
		}
		catch (FormatException) { Console.WriteLine(Usage); }
		return true;
	}

	static void Point(string xy, Action<float, float> action)
	{
		// Empty entries are dropped, so "down 10   20" still gives 10 and 20.
		string[] p = xy.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		action(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
		Host.Frame();
	}
}
