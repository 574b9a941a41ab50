using System;
using System.IO;

// The start: plays Unity's part for the game's scripts and reads a user's commands, one a line.
// Arguments: the server's contracts file, the player's save (copied, never written over) and
// --granted when the device has already allowed storage access.
if (args.Length < 2 || !File.Exists(args[0]) || !File.Exists(args[1]))
{
    Console.Error.WriteLine("usage: example CONTRACTS.json SAVE.json [--granted]");
    return 1;
}
var host = new Host(args[0], args[1], Array.IndexOf(args, "--granted") >= 0);
Console.WriteLine($"Game started, saving to {host.DataFolder}; type help for the commands.");
while (!host.Quit)
{
    Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null) break;
    Console.WriteLine(host.Run(line));
}
return 0;
