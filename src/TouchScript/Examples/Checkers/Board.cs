using UnityEngine;
using TouchScript.Gestures.TransformGestures;

namespace TouchScript.Examples.Checkers
{

    /// <summary>
    /// Script to be placed on on a game board.
    /// Defines a custom behavior for the PinnedTransformGesture that
    /// emulates the behavior in a real checkers.

    /// </summary>
    public class Board : MonoBehaviour
    {

        private PinnedTransformGesture gesture;

        #region Unity

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps handlers from piling up.
        /// </summary>
        private void OnEnable()
        {
            gesture = GetComponent<PinnedTransformGesture>();
            gesture.Transformed += transformedHandler;
        }

        private void OnDisable()
        {
            gesture.Transformed -= transformedHandler;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Multiplying the local rotation by each delta adds the turn around the gesture's axis,
        /// relative to the board.
        /// </summary>
        private void transformedHandler(object sender, System.EventArgs e)
        {
            // Set entire rotation to be local Z so it emulates turning the board in real life
            transform.localRotation *= Quaternion.AngleAxis(gesture.DeltaRotation, gesture.RotationAxis);
        }

        #endregion
    }
}
