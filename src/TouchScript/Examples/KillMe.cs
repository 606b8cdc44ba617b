/*
 * Destroys its own GameObject after Delay seconds, or without waiting when Delay is zero.
 */
using System.Collections;
using UnityEngine;

namespace TouchScript.Examples
{

    /// <summary>
    /// Simple script to destroy itself

    /// </summary>
    public class KillMe : MonoBehaviour
    {
        public float Delay = 1f;

        IEnumerator Start()
        {
            if (Delay != 0) yield return new WaitForSeconds(Delay);
            Destroy(gameObject);
        }
    }
}
