// Stand-in for the Evolv engine's on-screen debug text: the text goes to standard output.
using System;

namespace Evolv.EvDebug
{
    public static class EvDebugText
    {
        public static void Print(string a_text)
        {
            Console.WriteLine(a_text);
        }
    }
}
