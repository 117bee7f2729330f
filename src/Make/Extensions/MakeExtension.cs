using UnityEngine;

namespace Make.Extensions
{
    public static class MakeExtension
    {
        /// <summary>
        /// Wraps each angle into one turn, 0 up to 360: -90 gives 270 and 370 gives 10.
        /// </summary>
        public static Vector3 ClampToAngle(this Vector3 angles)
        {
            return new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z));
        }

        private static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }
    }
}
