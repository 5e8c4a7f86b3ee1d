// The start: `dotnet run --project host` keeps the save data in ~/.game-save (or in $GAME_SAVE_DIR), loads
// MainMenu, then runs the commands typed on standard input, one a line, until `quit` or the end of input.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        var dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-save");
        Commands.Start(dir);
        while (Commands.Run(Console.ReadLine() ?? "quit")) { }
    }
}
