// The start: a short console program that does the Unity player's part and no more. It chooses
// persistentDataPath, loads the first scene, and runs frames while it reads the player's commands
// from standard input (README.md lists them). End of input quits as the player would.
using System;
using System.IO;
using StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bomb-game");
        string scene = "CheckUpdate";
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--persistent") persistent = args[i + 1];
            if (args[i] == "--scene") scene = args[i + 1];
        }
        Scenes.Start(Scenes.FindAssets(), persistent, scene);
        string line;
        while (!StandIn.Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Commands.Run(line.Trim());
        }
        if (!StandIn.Player.QuitRequested) StandIn.Player.Quit();
        return 0;
    }
}
