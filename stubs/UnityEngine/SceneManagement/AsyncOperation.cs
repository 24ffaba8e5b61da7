// Stand-in for UnityEngine.AsyncOperation (progress of an asynchronous scene load).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;

        /// <summary>Rises to 0.9 over a few frames, then 1 once the scene is loaded.</summary>
        public float progress { get; internal set; }

        public bool isDone { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}
