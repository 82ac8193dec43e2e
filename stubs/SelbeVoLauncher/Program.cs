// Stand-in for the SelbeVo launcher, a separate program that is not in this repo. The installer
// unpacks it as SelbeVoLauncher.exe and starts it; the selbevo: protocol hands it a link as one
// argument. It only reports that it started, its working folder and its arguments.
using System;
using System.IO;

Console.WriteLine("SelbeVo Launcher (stand-in) started");
Console.WriteLine($"Working folder: {Directory.GetCurrentDirectory()}");
Console.WriteLine($"Arguments: {string.Join(" ", args)}");
