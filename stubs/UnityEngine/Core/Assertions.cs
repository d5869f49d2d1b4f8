// Stand-in for the Unity engine (headless): the namespaces UnityEngine.Assertions and UnityEngine.Assertions.Must, which
// scripts import without calling anything in them.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.Assertions.Must
{
    public static class MustExtensions { }
}
