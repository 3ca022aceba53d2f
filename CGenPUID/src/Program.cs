/*
 * Prints the result of getPUID for the first command-line argument; extra arguments are ignored.
 */
using System;

namespace CGenPUID
{
    class Program
    {
        static void Main(string[] args)
        {
            // With no arguments, nothing is printed.
            if (args.Length > 0)
            {
                Console.WriteLine(ImGenPUID.IMGenPUID.getPUID(args[0]));
            }
        }
    }
}
