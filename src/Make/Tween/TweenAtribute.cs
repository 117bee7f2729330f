using System.Reflection;
using UnityEngine;

namespace Make.Tween
{
    /// <summary>
    /// One member of one object that a Tweener moves from From to To. The member is a field or property
    /// holding a float, Vector2, Vector3 or Quaternion; a Quaternion member also takes Euler angles.
    /// </summary>
    public class TweenAtribute
    {
        public object Instance;
        public string MemberName;
        public object From;
        public object To;

        /// <summary>
        /// When init is given, the member takes that value at once.
        /// </summary>
        public TweenAtribute(object instance, string memberName, object from, object to, object init = null)
        {
            Instance = instance;
            MemberName = memberName;
            From = from;
            To = to;

            if (init != null)
            {
                SetValue(init);
            }
        }

        /// <summary>
        /// Sets the member to the point curve(t) of the way from From to To; values past 0 and 1 overshoot.
        /// </summary>
        public void Evaute(AnimationCurve curve, float t)
        {
            float v = curve.Evaluate(t);

            if (From is float fromFloat)
            {
                SetValue(fromFloat + ((float)To - fromFloat) * v);
            }
            else if (From is Vector2 fromVector2)
            {
                SetValue(fromVector2 + ((Vector2)To - fromVector2) * v);
            }
            else if (From is Vector3 fromVector3)
            {
                SetValue(fromVector3 + ((Vector3)To - fromVector3) * v);
            }
            else if (From is Quaternion fromRotation)
            {
                SetValue(Quaternion.Slerp(fromRotation, ToRotation(To), v));
            }
        }

        private static Quaternion ToRotation(object value)
        {
            return value is Vector3 euler ? Quaternion.Euler(euler) : (Quaternion)value;
        }

        private void SetValue(object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = Instance.GetType().GetProperty(MemberName, flags);
            if (property != null)
            {
                property.SetValue(Instance, property.PropertyType == typeof(Quaternion) ? ToRotation(value) : value);
                return;
            }

            FieldInfo field = Instance.GetType().GetField(MemberName, flags);
            field.SetValue(Instance, field.FieldType == typeof(Quaternion) ? ToRotation(value) : value);
        }
    }
}
