// Starts the game and plays the touch commands read on standard input, one a line, printing the status after each.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        int seed = args.Length == 2 && args[0] == "--seed" ? int.Parse(args[1]) : Environment.TickCount;
        Scene.Launch(seed);
        Console.WriteLine(Scene.Status());
        string line;
        while ((line = Console.ReadLine()) != null && Scene.Run(line))
        {
            Console.WriteLine(Scene.Status());
        }
    }
}
