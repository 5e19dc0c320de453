// Stand-in for the Unity engine (UnityEngine.Assertions): four game files import the namespace; none calls it yet.
namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message) : base(message) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) throw new AssertionException(message ?? "Assertion failed: value was False");
        }
    }
}
