/*
 * Merges two circles that touch while this circle's transform gesture has begun or is changing.
 * The dragged circle destroys the other one, spawns a copy of itself with their combined size and
 * mixed color, then destroys itself. Kill marks the circle destroyed, cancels its gesture, removes
 * its GameObject and returns the color it had.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;

namespace TouchScript.Examples.Colors
{

    /// <summary>
    /// Circle controller script.

    /// </summary>
    public class Circle : MonoBehaviour
    {

        private bool isDestroyed;

        /// <summary>
        /// Destroys the circle.
        /// </summary>
        /// <returns>Circle's color.</returns>
        public Color Kill()
        {
            isDestroyed = true;
            GetComponent<TransformGesture>().Cancel(true, true);
            GetComponent<TransformGesture>().Cancel(true, true);
            var color = GetComponent<Renderer>().sharedMaterial.color;
            Destroy(gameObject);
            return color;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Both circles get the trigger event; this flag stops a circle that was already killed
            // from merging again.
            if (isDestroyed) return;
            // Only react to other circles
            // Prevent reaction to merging
            var gesture = GetComponent<TransformGesture>();
            if (gesture.State != Gesture.GestureState.Changed && gesture.State != Gesture.GestureState.Began) return;
            var circle = other.GetComponent<Circle>();
            if (!circle) return;
            // Merge with circle

            var circleColor = circle.Kill();
            // The new x and z scale keep the summed area: scales 3 and 4 give sqrt(9 + 16) = 5.
            var scale = Mathf.Sqrt(circle.transform.localScale.x * circle.transform.localScale.x +
            transform.localScale.x * transform.localScale.x);

            // Averages the two colors, so blue and red give (0.5, 0, 0.5).
            var color = Color.Lerp(GetComponent<Renderer>().sharedMaterial.color, circleColor, 0.5f);

            var newCircle = Instantiate(gameObject);
            newCircle.transform.SetParent(transform.parent);
            newCircle.transform.localPosition = transform.localPosition;
            newCircle.transform.localRotation = transform.localRotation;
            newCircle.transform.localScale = new Vector3(scale, 1, scale);
            newCircle.GetComponent<Renderer>().sharedMaterial.color = color;

            Kill();
        }
    }
}
