/*
 * Gives the TouchLayer on the objects named Scene Camera and Camera the LayerDelegate on this
 * object, so both layers use the same delegate.
 */
using UnityEngine;
using TouchScript.Layers;
using TouchScript.Pointers;

namespace TouchScript.Examples.Cube
{

    /// <summary>
    /// 主控脚本。
    /// </summary>
    public class Init : MonoBehaviour
    {

        private void Start()
        {
            LayerDelegate layerDelegate = GetComponent<LayerDelegate>();
            GameObject layerCamera = GameObject.Find("Scene Camera");
            layerCamera.GetComponent<TouchLayer>().Delegate = layerDelegate;
            layerCamera = GameObject.Find("Camera");
            layerCamera.GetComponent<TouchLayer>().Delegate = layerDelegate;
        }
    }
}
