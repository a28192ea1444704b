// Part of the device (no stand-in): `dotnet run --project stubs/Device [-- --tablet]`. Starts the
// app, prints its screen, then reads one command a line from standard input and prints the screen
// after each; it stops at `quit` or at the end of its input. Full traces of the app's failures go
// to standard error.
using System;
using System.Linq;

namespace VelleVan.Device
{
    static class Program
    {
        static int Main(string[] args)
        {
            bool echo = Console.IsInputRedirected;
            using (var phone = new Phone())
            {
                string output;
                try
                {
                    output = phone.Start(tablet: args.Contains("--tablet"));
                }
                catch (Exception ex)
                {
                    // On a phone: the app stops as it starts.
                    Console.WriteLine("! the app failed to start: " + ex.GetType().Name + ": " + ex.Message);
                    Console.Error.WriteLine(ex);
                    return 1;
                }
                int reported = 0;
                while (true)
                {
                    Console.Write(output);
                    for (; reported < phone.Errors.Count; reported++)
                    {
                        Console.Error.WriteLine(phone.Errors[reported]);
                    }
                    Console.WriteLine();
                    if (!echo)
                    {
                        Console.Write("> ");
                    }
                    string line = Console.ReadLine();
                    if (line == null || line.Trim() == "quit")
                    {
                        break;
                    }
                    if (line.Trim().Length == 0)
                    {
                        output = "";
                        continue;
                    }
                    if (echo)
                    {
                        Console.WriteLine("> " + line.Trim());
                    }
                    output = phone.Run(line);
                }
            }
            return 0;
        }
    }
}
