using UnityEngine;
using TouchScript.Layers;
using TouchScript.Pointers;

namespace TouchScript.Examples.Cube
{

    /// <summary>
    /// Layer delegate shared by both cameras' touch layers: the scene camera's layer takes only the
    /// pointers redirected from the display, the other layer only the rest.
    /// </summary>
    public class LayerDelegate : MonoBehaviour, ILayerDelegate
    {
        public TouchLayer SceneCameraLayer;

        public bool ShouldReceivePointer(TouchLayer layer, IPointer pointer)
        {
            return (layer == SceneCameraLayer) == (pointer.InputSource is RedirectInput);
        }
    }
}
