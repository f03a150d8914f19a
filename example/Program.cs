using System;

// Starts the game and reads commands, one per line, until the input ends (see README.md).
var host = new Host();
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
    Console.WriteLine("> " + line);
    host.Do(line);
}
