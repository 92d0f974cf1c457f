// The host: plays the Unity player's part. Loads scene Title, then reads one command a line from
// standard input and prints what changed (see Host).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        var host = new Host();
        Console.Write(host.Start(args.Length > 0 ? args[0] : "Title"));
        string line;
        while (!host.Ended && (line = Console.ReadLine()) != null)
        {
            // Typed commands show on the terminal; piped ones are echoed so a transcript reads in order.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            Console.Write(host.Execute(line));
        }
        host.Stop();
        return 0;
    }
}
