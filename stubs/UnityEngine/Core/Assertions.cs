// Stand-in for the Unity engine (headless): UnityEngine.Assertions (the scripts import it; a failed assertion throws).
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message) : base(message) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new AssertionException(message ?? "Assertion failed. Value was False");
        }
    }
}

namespace UnityEngine.Assertions.Must
{
    public static class MustExtensions
    {
        public static void MustBeTrue(this bool value, string message = null) { Assert.IsTrue(value, message); }
    }
}
