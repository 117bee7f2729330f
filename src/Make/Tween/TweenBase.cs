using UnityEngine;

namespace Make.Tween
{
    /// <summary>
    /// Slides its RectTransform between two anchored positions: forward from From to To (in), backward from
    /// To to From (out).
    /// </summary>
    public class TweenBase : MonoBehaviour
    {
        public float Duration = 0.3f;
        public Vector2 From;
        public Vector2 To;
        public AnimationCurve Curve;

        private Tweener tweener;

        public void Play(bool forward)
        {
            // A slide still running is replaced, so the two never pull against each other.
            if (tweener != null)
            {
                tweener.Stop();
                Destroy(tweener);
            }

            tweener = gameObject.AddComponent<Tweener>();
            tweener.SetValues(LoopType.Once, Curve, Duration, 0);
            tweener.repeatCount = 1;
            tweener.MoveFromTo((RectTransform)transform, From, To);
            tweener.Play(forward);
        }
    }
}
