// Start: dotnet run --project example [SCENE]; commands are read one a line from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        PlayerPrefs.path = Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";
        Host.Start(args.Length > 0 ? args[0] : "Title");
        Console.Write(View.Show());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Host.Command(line);
            Console.WriteLine("> " + line.Trim());
            Console.Write(View.Show());
        }
    }
}
