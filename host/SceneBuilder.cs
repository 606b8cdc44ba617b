// What a scene file would hold, made in code: objects are built under inactive roots, so that no
// script wakes before its references are set, and Load activates them together.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SceneBuilder
{
    private readonly List<GameObject> roots = new List<GameObject>();

    public GameObject Obj(string name, Transform parent = null, bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    public T Add<T>(string name, Transform parent = null, bool ui = false) where T : Component => Obj(name, parent, ui).AddComponent<T>();

    // Blank placeholder art: a sprite that only has a name.
    public static Sprite Art(string name) => new Sprite { name = name };

    public SpriteRenderer Sprite(string name, Transform parent, string art = null)
    {
        SpriteRenderer renderer = Add<SpriteRenderer>(name, parent);
        if (art != null) renderer.sprite = Art(art);
        return renderer;
    }

    public Image Image(string name, Transform parent, string art = null)
    {
        Image image = Add<Image>(name, parent, true);
        if (art != null) image.sprite = Art(art);
        return image;
    }

    public Text Text(string name, Transform parent, string text)
    {
        Text label = Add<Text>(name, parent, true);
        label.text = text;
        return label;
    }

    public Button Button(string name, Transform parent, string label, UnityAction onClick)
    {
        Button button = Text(name, parent, label).gameObject.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    public Toggle Toggle(string name, Transform parent, string label, UnityAction<bool> onValueChanged)
    {
        Toggle toggle = Text(name, parent, label).gameObject.AddComponent<Toggle>();
        toggle.onValueChanged.AddListener(onValueChanged);
        return toggle;
    }

    public static RectTransform Rect(Component component) => (RectTransform)component.transform;

    // Activates every root but those named to stay inactive, as loading the scene does.
    public void Load(params GameObject[] inactive)
    {
        foreach (GameObject root in roots)
        {
            if (System.Array.IndexOf(inactive, root) < 0) root.SetActive(true);
        }
    }
}
