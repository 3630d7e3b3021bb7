// Does the terminal's part: sets the host's log and operations, loads the plug-in, and unloads it
// after a line on standard input or its end.
using System;
using Resto.Front.Api;

PluginContext.Log = new ConsoleLog();
PluginContext.Operations = new HostOperations(args[0], args[1], args[2]);
using (new Plugin.EntryPoint())
    Console.ReadLine();
