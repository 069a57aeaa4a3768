// The example program: it does the engine's part (Host) and plays commands typed one a line.
// An optional argument seeds Random.
using System;
using UnityEngine;

Host.Start(args.Length > 0 ? int.Parse(args[0]) : null);
string line;
while (!Application.HasQuit && (line = Console.ReadLine()) != null)
{
    try
    {
        if (!Host.Do(line)) Console.WriteLine($"can't read: {line}");
    }
    catch (Exception e)
    {
        Console.WriteLine($"can't do '{line}': {e.Message}");
    }
}
