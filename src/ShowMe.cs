using System.Collections;
using UnityEngine;

/// <summary>
/// Simple script to toggle the Canvas after some time for better appearance

/// </summary>
public class ShowMe : MonoBehaviour
{

    IEnumerator Start()
    {
        Canvas canvas = GetComponent<Canvas>();
        // The canvas stays hidden for the first half second.
        canvas.enabled = false;
        yield return new WaitForSeconds(0.5f);
        canvas.enabled = true;
    }
}
