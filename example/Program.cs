using System;
using System.Globalization;

/// <summary>
/// Plays one level: "race" or "bonus" as argument, and on standard input "hold N" or "release N"
/// lines, N seconds of game time from the level's load.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "bonus")
        {
            Levels.Bonus();
        }
        else
        {
            Levels.Race();
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2)
            {
                Levels.RunUntil(float.Parse(words[1], CultureInfo.InvariantCulture));
                Levels.Press(words[0] == "hold");
            }
        }
        Levels.RunUntil(60);
        Levels.Report();
    }
}
