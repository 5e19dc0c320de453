// Stand-in for the Unity engine (UnityEngine.Assertions): four game files import the namespace; none calls it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
