using System.Collections.Generic;
using UnityEngine;
using TouchScript.InputSources;
using TouchScript.Pointers;

namespace TouchScript.Examples.Cube
{

    /// <summary>
    /// Input source on the display that shows the scene camera's picture.
    /// Pointers touching the display are sent again as its own pointers, for the scene camera's layer.
    /// </summary>
    public class RedirectInput : MonoBehaviour, IInputSource
    {

        private readonly Dictionary<Pointer, Pointer> redirected = new Dictionary<Pointer, Pointer>();

        #region Unity

        private void OnEnable()
        {
            TouchManager.PointerPressed += pointerPressedHandler;
            TouchManager.PointerReleased += pointerReleasedHandler;
        }

        private void OnDisable()
        {
            TouchManager.PointerPressed -= pointerPressedHandler;
            TouchManager.PointerReleased -= pointerReleasedHandler;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// The copy has no target: only its layer sees it. Its id is the original's, negated.
        /// </summary>
        private void pointerPressedHandler(Pointer pointer)
        {
            if (pointer.Target != gameObject) return;
            var copy = new Pointer(-pointer.Id, this, pointer.Position, null);
            redirected[pointer] = copy;
            TouchManager.Press(copy);
        }

        private void pointerReleasedHandler(Pointer pointer)
        {
            if (redirected.Remove(pointer, out Pointer copy)) TouchManager.Release(copy);
        }

        #endregion
    }
}
