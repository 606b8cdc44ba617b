using UnityEngine;
using UnityEngine.UI;

public class ExamplesList : MonoBehaviour 
{
    public RectTransform Content;

    void Start()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The function is called by OnClick event from the main button for showing / hiding the list
    /// </summary>
    public void ShowHide()
    {
        gameObject.SetActive(!gameObject.activeSelf);
        // The scroll content goes back to its start every time the list is toggled.
        Content.localPosition = Vector3.zero;
    }
}
