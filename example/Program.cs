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
            try
            {
                Console.Write(game.Run(line));
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine($"cannot read '{line}': {e.Message}");
            }
        }
    }
}
