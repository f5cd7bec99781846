// Stands in for the Android device's screen and touch input: starts the app, prints each screen
// as text and reads one command a line from standard input until "quit" or the end of input.
// Started with "push ID DEEPLINK", it starts as from a tapped notification.
using System;

namespace BrasaBex.Droid
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host();
            Console.Write(host.Start(args));
            Console.WriteLine();

            string line;
            while (host.IsRunning && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }

                Console.WriteLine("> " + line.Trim());
                Console.Write(host.Execute(line));
                Console.WriteLine();
            }

            Console.Write(host.Stop());
            return host.Errors.Count == 0 ? 0 : 1;
        }
    }
}
