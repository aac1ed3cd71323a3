/*
 * Copies a vector, replacing only the given components: (1, 2, 3).With(y: 5) gives (1, 5, 3).
 */
using UnityEngine;

namespace ElvoDex {
    public static class VectorExtensions {
        public static Vector3 With(this Vector3 vector, float? x = null, float? y = null, float? z = null) {
            return new Vector3(x ?? vector.x, y ?? vector.y, z ?? vector.z);
        }
    }
}
