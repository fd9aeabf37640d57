using UnityEngine;

namespace DorlaVia.ExtensionMethods
{
    public static class VectorExtensions
    {
        /// <summary>
        /// A copy of the vector with x replaced.
        /// </summary>
        public static Vector3 WithX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }
    }
}
