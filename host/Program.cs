// The host example: `dotnet run --project host [--mobile] [--judge rate] [--seed N]`, one command a
// line from standard input until it ends. It starts in TitleScene. --seed fixes Random for a repeatable game.
using System;
using System.Linq;
using Host;

var seed = Array.IndexOf(args, "--seed");
if (seed >= 0) UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
var host = new GameHost(mobile: args.Contains("--mobile"), rateJudge: string.Join(" ", args).Contains("--judge rate"));
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        var output = host.Execute(line);
        if (output.Length > 0) Console.WriteLine(output.TrimEnd());
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine($"can't read '{line}': {e.Message}");
    }
}
