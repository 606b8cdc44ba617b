/*
 * Spawns Total circles from Prefab under the child named Container, each at a random position and
 * with a random color from the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript.Examples.Colors
{

    /// <summary>
    /// 游戏控制器。
    /// </summary>
    public class Colors : MonoBehaviour
    {

        public Transform Prefab;
        public int Total = 10;

        private List<Color> colors = new List<Color> { Color.blue, Color.cyan, Color.gray, Color.green, Color.magenta, Color.red, Color.white, Color.yellow, Color.black };

        private void Start()
        {
            var container = transform.Find("Container");
            for (int i = 0; i < Total; i++)
            {
                var circle = Instantiate(Prefab);
                circle.SetParent(container);
                // The int overload of Random.Range excludes the maximum, so x and y fall in -100
                // to 99 and the color index in 0 to 8.
                circle.localPosition = new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), 0);
                circle.GetComponent<Renderer>().material.color = colors[Random.Range(0, colors.Count)];
            }
        }
    }
}
