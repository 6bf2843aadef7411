using System;

namespace TorleTo.Utility
{
    /// <summary>States a condition the code relies on; a false one is a program fault.</summary>
    public static class Assume
    {
        public static void That(bool condition)
        {
            if (!condition) { throw new InvalidOperationException("An assumption of the program does not hold."); }
        }
    }
}
