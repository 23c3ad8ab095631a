using System;
using RecentFiler;

// Adds each path given on the command line to the recent files, then prints the list
// (newest first) next to the path getPathToRecentFile finds in its caption "<n> <path>".
internal static class Program
{
    private static void Main(string[] args)
    {
        RecentFilesMaster recent = new RecentFilesMaster();
        foreach (string path in args)
        {
            recent.addToRecentFiles(path);
        }
        string[] files = recent.getRecentFiles();
        for (int i = 0; i < files.Length; i++)
        {
            Console.WriteLine("{0}\t{1}", files[i], recent.getPathToRecentFile((i + 1) + " " + files[i]));
        }
    }
}
