// Stand-in for the Microsoft Dynamics NAV Windows client, a host program that isn't rebuilt here:
// it says on its console that it started, with its arguments, and ends.
using System;

namespace NAVClient
{
    static class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Microsoft Dynamics NAV client stand-in started with arguments: " + string.Join(" ", args));
        }
    }
}
