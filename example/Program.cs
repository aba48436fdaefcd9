// The example's start: registers the scenes and prefabs, starts the app at build index 0 and reads the
// driver's commands from standard input.
using System;
using StandIn;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Registry.RegisterAll();
            Engine.Boot(0);
            Engine.Run(0.1f);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Console.WriteLine("> " + line);
                Driver.Run(line);
            }
        }
    }
}
