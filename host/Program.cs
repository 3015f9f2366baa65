// The host example: `dotnet run --project host [--mobile] [--judge rate]`, one command a line from
// standard input until it ends. It starts in TitleScene.
using System;
using System.Linq;
using Host;

var host = new GameHost(mobile: args.Contains("--mobile"), rateJudge: string.Join(" ", args).Contains("--judge rate"));
string line;
while ((line = Console.ReadLine()) != null)
{
    var output = host.Execute(line);
    if (output.Length > 0) Console.WriteLine(output.TrimEnd());
}
