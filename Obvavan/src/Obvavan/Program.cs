namespace Obvavan
{
    using System;
    using System.Windows.Forms;

    internal static class Program
    {
        /// <summary>
        /// The argument, if any, is a .his file to open or a .htr file to import.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(new FormMain(args.Length > 0 ? args[0] : ""));
        }
    }
}
