// The scene registry: every class in Example.Scenes with a static Register() adds its scenes and prefabs.
using System.Linq;
using System.Reflection;

namespace Example
{
    public static class Registry
    {
        static bool done;
        public static void RegisterAll()
        {
            if (done) return;
            done = true;
            foreach (var t in typeof(Registry).Assembly.GetTypes().Where(t => t.Namespace == "Example.Scenes"))
                t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
        }
    }
}
