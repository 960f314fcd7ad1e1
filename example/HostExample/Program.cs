// Does the host's part for the add-in: loads it, then calls Init, Run and RunUserDefined in turn,
// as the CAD host would, and prints each result. It needs WPF (Windows): on Linux it is built only.
using System;

namespace HostExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var addIn = new QuaraRia.Main();
            Console.WriteLine("Init: " + addIn.Init(0));
            Console.WriteLine("Run: " + addIn.Run(0));
            Console.WriteLine("RunUserDefined: " + addIn.RunUserDefined(0));
        }
    }
}
