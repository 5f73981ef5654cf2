using System;
using System.IO;

/// <summary>
/// Console host: plays Unity's part for the game. Loads scene "test" as on first launch, then reads
/// commands from stdin, one a line (see CommandRunner), printing the game's lines as they come.
/// Save data goes to save/ under the current folder.
/// </summary>
public static class Program
{
    public static int Main()
    {
        var runner = new CommandRunner(Console.Out);
        runner.Start(Path.Combine(Directory.GetCurrentDirectory(), "save"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!runner.Execute(line)) break;
        }
        return 0;
    }
}
