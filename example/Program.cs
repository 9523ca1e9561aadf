using System;
using System.IO;

/// <summary>
/// The start: does the engine's part for the game's scripts. It sets the device profile, registers a
/// builder per scene, boots scene 0 and reads commands from standard input (see Start.Execute).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start.Configure(Path.Combine(AppContext.BaseDirectory, "persistent"));
        Start.Boot();
        Start.Run(Console.In, Console.Out);
    }
}
