/*
 * Animates members of objects over time on a Unity component. Callers fill a list of TweenAtribute
 * entries through Set, Add, UpdateTo or the move, scale and rotation helpers, then call Play,
 * which starts the TweenLoop coroutine. Each frame the loop advances a normalised time, shapes it
 * by the loop mode and hands it, with the ease curve, to every entry's Evaute. TweenState is
 * shared between the loop and outside callers, who can set it to Pause to freeze progress. When
 * all passes finish, the component reports through OnEnd and destroys itself.
 */
using System;
using System.Collections;
using Make.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Make.Tween
{
    [SerializeIgnore]
    public class Tweener : MonoBehaviour
    {
        /// <summary>
        /// Chooses how the normalised time is shaped each frame in TweenLoop; values other than
        /// Pingpong and Restart leave it unchanged.
        /// </summary>
        public LoopType Loop;

        public AnimationCurve EaseCurve;
        /// <summary>
        /// Seconds for one pass; at zero or below, every pass is skipped without touching the
        /// entries.
        /// </summary>
        public float Duration;
        public float Delay;

        /// <summary>
        /// Number of passes TweenLoop runs; at 0 the loop body never runs, and the tween ends
        /// straight after Delay.
        /// </summary>
        public int repeatCount;
        /// <summary>
        /// Set to Play when the loop starts and to Stop when it ends; setting it to Pause from
        /// outside holds progress, one frame at a time, until it changes.
        /// </summary>
        public TweenState TweenState = TweenState.Stop;
        public bool IsSelfDestroy = true;

        /// <summary>
        /// Entries driven by the tween; Set replaces them, while Add and UpdateTo append.
        /// </summary>
        private System.Collections.Generic.List<TweenAtribute> mAttributeList =
            new System.Collections.Generic.List<TweenAtribute>();

        public TweenEvent OnEnd;
        /// <summary>
        /// Handle of the running TweenLoop, kept so Stop, and through it OnDestroy, can halt it.
        /// </summary>
        private Coroutine mPlayCoroutine;

        public void SetValues(
			LoopType loop,
			AnimationCurve curve,
			float duration,
			float delay)
        {
            this.Loop = loop;
            this.EaseCurve = curve;
            this.Duration = duration;
            this.Delay = delay;
        }

        public void AttributeClear()
        {
            mAttributeList.Clear();
        }

        /// <summary>
        /// Replaces every entry with this one, so only it is animated.
        /// </summary>
        public void Set(TweenAtribute attribute)
        {
            mAttributeList.Clear();
            mAttributeList.Add(attribute);
        }

        /// <summary>
        /// Merges by target: an entry with the same instance reference and member name gets new
        /// From and To values, with its init value left as it was; otherwise a new entry is
        /// appended. Calling it twice for one member therefore keeps a single entry.
        /// </summary>
        public void UpdateTo(
            object instance,
            string memberName,
            object from,
            object to,
			object init = null)
        {
            // memberList update...
            foreach (var unit in this.mAttributeList)
            {
                if (unit.Instance == instance &&
                    0 == unit.MemberName.CompareTo(memberName))
                {
                    unit.From = from;
                    unit.To = to;
                    return;
                }
            }

            var addData = new TweenAtribute(instance, memberName, from, to, init);
            mAttributeList.Add(addData);

        }

        public void Add(TweenAtribute attribute)
        {
            mAttributeList.Add(attribute);
        }

        public void Play(bool isForward = true)
        {
            // Falls back to a straight line from 0 to 1 when the curve is null or has no keys, so
            // Evaute always receives a curve with keys.
            if (null == EaseCurve || EaseCurve.length < 1)
            {
                EaseCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
            }

            // Starts a new coroutine on each call and overwrites the handle kept from the previous
            // one.
            this.mPlayCoroutine = StartCoroutine(TweenLoop(isForward));
        }

        public void PlayBack()
        {
            Play(false);
        }

        public void Stop()
        {
            // Does nothing before Play has run; TweenState is left as it was.
            if(null != this.mPlayCoroutine)
                StopCoroutine(this.mPlayCoroutine);
        }

        void OnDestroy()
        {
            Stop();
        }


        private IEnumerator TweenLoop(bool isForward = true)
        {
            TweenState = TweenState.Play;

            // Delay is waited once before all passes, not before each one.
            yield return new WaitForSeconds(Delay);

            for (var cnt =0; cnt < repeatCount; cnt++)
            {
                if (Duration > 0)
                {
                    var t = 0.0f;

                    if(isForward)
                    {
                        do
                        {
                            if(TweenState == TweenState.Pause)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            else
                            {
                                // Advances by the fraction of Duration that elapsed this frame;
                                // for example, a 0.016 s frame with Duration 2 adds 0.008.
                                t += Time.deltaTime / Duration;
                                var eval = t;
                                if (t < 0.0f) t = 0.0f;

                                switch (Loop)
                                {
                                    // Maps t onto a rise and fall: t 0.25 gives eval 0.5, t 0.5
                                    // gives 1, t 0.75 gives 0.5 and t 1 gives 0.
                                    case LoopType.Pingpong:
                                        if (t > 0.5f)
                                        {
                                            eval = (1.0f - t) * 2.0f;
                                        }
                                        else
                                        {
                                            eval = t * 2.0f;
                                        }
                                        break;
                                    // Keeps only the fractional part once t passes 1, so 1.2
                                    // becomes 0.2; t then stays at or below 1, and the do-while
                                    // condition still holds.
                                    case LoopType.Restart:
                                        if (t > 1.0f)
                                        {
                                            t -= (int) t;
                                        }
                                        break;
                                }

                                for (int i = 0; i < mAttributeList.Count; i++)
                                {
                                    mAttributeList[i].Evaute(EaseCurve, eval);
                                }

                                // Waits for the end of the frame, so each step is applied once per
                                // frame.
                                yield return new WaitForEndOfFrame();
                            }
                        }while(t <= 1.0f);
                    }
                    else
                    {
                        // Steps t the same way as the forward branch, but each entry is handed 1 -
                        // t, so the time it sees falls from 1 toward 0, and the Loop shaping of
                        // eval does not reach it.
                        do
                        {
                            if(TweenState == TweenState.Pause)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            else
                            {
                                t += Time.deltaTime / Duration;
                                var eval = t;
                                if (t < 0.0f) t = 0.0f;
                                switch (Loop)
                                {
                                    case LoopType.Pingpong:
                                        if (t > 0.5f)
                                        {
                                            eval = (1.0f - t) * 2.0f;
                                        }
                                        else
                                        {
                                            eval = t * 2.0f;
                                        }
                                        break;
                                    case LoopType.Restart:
                                        if (t > 1.0f)
                                        {
                                            t -= (int) t;
                                        }
                                        break;
                                }

                                for (int i = 0; i < mAttributeList.Count; i++)
                                {
                                    mAttributeList[i].Evaute(EaseCurve, 1 - t);
                                }

                                yield return new WaitForEndOfFrame();
                            }
                        }while(t <= 1.0f);
                    }
                }
            }

            // Reached after the passes, including when repeatCount or Duration made them do
            // nothing.
            TweenState = TweenState.Stop;

            // Tells listeners which direction just finished.
            OnEnd?.Invoke(isForward);

            // Removes this component, not its GameObject, once the tween ends.
            Destroy(this);
        }

        //-------------------------------------------------------------------------

        public void AddMoveFromTo(Transform target, Vector3 from, Vector3 to)
        {
            // Halts any running play before the entries are replaced, so a running loop does not
            // go on driving the new entry.
            this.Stop();

            TweenAtribute data =
                new TweenAtribute(target, "position", from, to);
            
            
            Set(data);
        }

        public void MoveTo(Vector3 to)
        {
            // Moves relative to the current position: at (1,0,0) with to (10,10,10), it ends at
            // (11,10,10).
            UpdateTo(this.transform, "position", transform.position, transform.position + to);
        }

        public void ScaleTo(Vector3 to)
        {
            // Scales relative to the current scale, axis by axis: (2,2,2) with to (1,0.5,3) gives
            // (2,1,6).
            UpdateTo(this.transform, "localScale", transform.localScale, EachMult(transform.localScale, to));
        }

        public void MoveFromTo(Vector3 from, Vector3 to)
        {
            this.Stop();

            TweenAtribute data = new TweenAtribute(this.transform, "position", from, to);
            
            Set(data);
        }

        public void MoveTo(RectTransform target, Vector2 to)
        {
            this.Stop();

            // Animates the rect's sizeDelta from its current value to to; its position is not
            // touched.
            TweenAtribute data = new TweenAtribute(target, "sizeDelta", target.sizeDelta, to);
            
            Set(data);
        }

        public void MoveFromTo(RectTransform target, Vector2 from, Vector2 to)
        {
            this.Stop();

            TweenAtribute data = new TweenAtribute(target, "anchoredPosition", from, to);
            
            Set(data);
        }

        public void ScaleFromTo(RectTransform target, Vector3 from, Vector3 to)
        {
            this.Stop();

            TweenAtribute data = new TweenAtribute(target, "localScale", from, to);
            
            Set(data);
        }

        public void RotationTo(Vector3 axis, float to)
        {
            this.Stop();

            // Unity's AngleAxis takes degrees, so to is an angle in degrees about axis; the tween
            // runs from the current local rotation to that absolute rotation.
            var newTo = Quaternion.AngleAxis(to, axis);

            TweenAtribute data = new TweenAtribute(this.transform, "localRotation", this.transform.localRotation, newTo);
            
            Set(data);
        }

        public void RotationTo(Vector3 to)
        {
            to = MakeExtension.ClampToAngle(to);
            
            // Goes through UpdateTo, so it merges with an existing localRotation entry instead of
            // replacing the list; the target passed is the current Euler angles plus the clamped
            // offset.
            UpdateTo(this.transform, "localRotation", this.transform.localRotation, this.transform.localRotation.eulerAngles + to);
        }

        Vector3 EachMult(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x*b.x, a.y*b.y, a.z*b.z);
        }

        /// <summary>
        /// ContextMenu puts this in the Inspector's component menu for a quick check that moves by
        /// (10,10,10) and plays.
        /// </summary>
        [ContextMenu("MoveTo Test")]
        public void Test()
        {
            MoveTo(new Vector3(10, 10, 10));
            Play();
        }
    }

}
