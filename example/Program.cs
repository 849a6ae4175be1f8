using System;
using System.Globalization;
using System.IO;

/// <summary>
/// dotnet run --project example [-- --data DIR] [--seed N]: boots the game and reads commands, one
/// a line, from standard input; after each it prints the screen.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        int? seed = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
            {
                data = args[++i];
            }
            else if (args[i] == "--seed")
            {
                seed = int.Parse(args[++i]);
            }
        }

        Host.Boot(data, seed);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit")
            {
                break;
            }
            if (line.Length > 0 && !line.StartsWith("#"))
            {
                Console.WriteLine("> " + line);
                Console.Write(Host.Run(line));
            }
        }
    }
}
