// Stand-in for the game engine's UnityEngine.SceneManagement: the namespace only, which TrainerMgr imports.
namespace UnityEngine.SceneManagement
{
    internal static class SceneManager
    {
    }
}
