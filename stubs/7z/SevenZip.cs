// Stand-in for 7z.exe, the 7-Zip console program that the .htr import runs from the program's
// folder (FormMain.backgroundWorker_Import_DoWork). It turns each '\' in its arguments into '/',
// hands the work to Debian's 7z (package p7zip-full) with the arguments re-quoted, and returns
// that program's exit code.
using System;
using System.Diagnostics;
using System.Linq;

internal static class SevenZip
{
    private static int Main(string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("7z");
        info.UseShellExecute = false;
        info.Arguments = string.Join(" ", args.Select(a => "\"" + a.Replace('\\', '/').Replace("\"", "\\\"") + "\""));
        try
        {
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
        catch (Exception exc)
        {
            Console.Error.WriteLine("7z: " + exc.Message);
            return 2;
        }
    }
}
