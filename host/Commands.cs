// The player's hands and eyes: one command a line from standard input.
using System;
using System.Globalization;
using StandIn;

public static class Commands
{
    public static void Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (p[0])
        {
            case "wait":
                Player.Step(p.Length > 1 ? int.Parse(p[1], CultureInfo.InvariantCulture) : 1);
                break;
            case "quit":
                Player.Quit();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }
}
