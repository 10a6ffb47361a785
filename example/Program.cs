using System;
using UnityEngine;

// The start: `dotnet run --project example [SceneName]`, then one command a line on standard input.
public static class Program
{
    public static void Main(string[] args)
    {
        var game = new Game(args.Length > 0 ? args[0] : null, Environment.TickCount);
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            Console.Write(game.Run(line));
        }
    }
}
