using UnityEngine.Events;

namespace Make.Tween
{
    /// <summary>
    /// Once plays the range once a pass; Pingpong goes there and back within a pass; Restart wraps around
    /// until the tweener is stopped.
    /// </summary>
    public enum LoopType
    {
        Once,
        Pingpong,
        Restart
    }

    public enum TweenState
    {
        Play,
        Pause,
        Stop
    }

    /// <summary>
    /// Raised when a play ends; the argument tells whether it played forward.
    /// </summary>
    [System.Serializable]
    public class TweenEvent : UnityEvent<bool>
    {
    }
}
