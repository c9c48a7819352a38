// Stand-in for PixelLab.Contracts (PixelLab.Common): a precondition check that throws the given exception type when it fails.
using System;

namespace PixelLab.Contracts
{
    public static class Contract
    {
        public static void Requires<TException>(bool condition) where TException : Exception
        {
            if (!condition)
            {
                throw (TException)Activator.CreateInstance(typeof(TException));
            }
        }
    }
}
