// Stand-in for explorer.exe, which the OIS export starts with the output folder after a
// successful run (FormMain.ExportToOIS). It prints the folder and exits with 0.
using System;

internal static class Explorer
{
    private static int Main(string[] args)
    {
        Console.WriteLine(string.Join(" ", args));
        return 0;
    }
}
