// Unity player stand-in: starts the game's scene and reads one command a line from standard input
// (see README.md). Saves go to the folder given as the first argument, by default .save/.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Build(args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Scene.Root, ".save"));
        Console.WriteLine("game started; commands: tree [name], call <name> <Method> [args], click <name>, scroll <name> <0..1>, drag <name> <x> <y>, wheel <name> <delta>, where <name>, wait <seconds>, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Commands.Run(line));
            if (line.Trim() == "quit")
                return;
        }
        UnityEngine.Engine.Quit();
    }
}
