// A stand-in for the Unity engine, not Unity: the UI text and the scene namespace that src/ uses.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
