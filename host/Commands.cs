// The player's hands and eyes: one command a line from standard input.
using System;
using System.Globalization;

public static class Commands
{
    public static void Run(string line)
    {
        // Empty lines and lines beginning with '#' do nothing at all, not even a frame step.
        if (line.Length == 0 || line.StartsWith("#")) return;
        // RemoveEmptyEntries drops the empty words that repeated spaces would make, so p holds
        // only real words and p[0] is the command.
        string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The game has a type named Player of its own, so the stand-in's entry is named in full.
        try
        {
            switch (p[0])
            {
                // wait, quit, screen and unknown commands return here without the frame step at
                // the end; wait runs the given count of frames, or one when no count is given.
                case "wait":
                    StandIn.Player.Step(p.Length > 1 ? Int(p[1]) : 1);
                    return;
                case "quit":
                    StandIn.Player.Quit();
                    return;
                case "screen":
                    Console.Write(StandIn.Player.Screen());
                    return;
                case "click":
                    StandIn.Player.Click(Rest(line, 1));
                    break;
                case "down":
                    StandIn.Player.PointerDown(Rest(line, 1));
                    break;
                case "up":
                    // With no argument, up passes null.
                    StandIn.Player.PointerUp(p.Length > 1 ? Rest(line, 1) : null);
                    break;
                case "drag":
                    Drag(p);
                    break;
                case "key":
                    StandIn.Player.PressKey(p[1]);
                    break;
                case "axis":
                    StandIn.Player.SetAxis(p[1], Float(p[2]));
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    return;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine(p[0] + ": " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
            return;
        }
        // Each input command gets one frame, so its effect is run before the next line is read.
        StandIn.Player.Step(1);
    }

    /// <summary>drag PATH DX DY [HOLD]: the path may hold spaces, the numbers are the last words.</summary>
    private static void Drag(string[] p)
    {
        int hold = 1;
        int n = p.Length;
        // The hold count is taken only when three numbers end a line of at least five words. For
        // example, "drag Canvas/Start Button 5 -3 4" gives n = 6, then hold = 4 and n = 5, path
        // "Canvas/Start Button", dx 5 and dy -3; "drag A 5 -3" keeps hold at 1.
        if (n >= 5 && IsNumber(p[n - 1]) && IsNumber(p[n - 2]) && IsNumber(p[n - 3]))
        {
            hold = Int(p[n - 1]);
            n--;
        }
        if (n < 4) throw new IndexOutOfRangeException();
        string path = string.Join(" ", p, 1, n - 3);
        StandIn.Player.Drag(path, Float(p[n - 2]), Float(p[n - 1]), 10, hold);
    }

    /// <summary>
    /// Returns the text after the first `words` words, keeping the spaces inside it: Rest("click
    /// Canvas/Start Button", 1) gives "Canvas/Start Button". A line with no space after the command
    /// throws, which is reported as a missing argument.
    /// </summary>
    private static string Rest(string line, int words)
    {
        string s = line;
        for (int i = 0; i < words; i++)
        {
            s = s.TrimStart();
            int sp = s.IndexOf(' ');
            if (sp < 0) throw new IndexOutOfRangeException();
            s = s.Substring(sp + 1);
        }
        return s.Trim();
    }

    /// <summary>
    /// Uses the same style and culture as Float, so any word it accepts will parse there too.
    /// </summary>
    private static bool IsNumber(string s)
    {
        float f;
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
    }

    /// <summary>
    /// The invariant culture keeps '.' as the decimal point and reads numbers the same way on every
    /// machine.
    /// </summary>
    private static int Int(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }

    private static float Float(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }
}
