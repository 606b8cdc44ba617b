// The TouchScript examples scene, built in code: the menu with its examples list, the Checkers board,
// the Colors circles, the Cube's two camera layers with the display that redirects its touches, and
// a label that KillMe removes. Prefabs stay under an inactive root. There is no EventSystem.
using TouchScript.Behaviors.Cursors;
using TouchScript.Examples;
using TouchScript.Examples.Checkers;
using TouchScript.Examples.Colors;
using TouchScript.Examples.Cube;
using TouchScript.Gestures.TransformGestures;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneBuilder;

public static class ExamplesScene
{
    public static EventSystem Build()
    {
        var s = new SceneBuilder();
        GameObject prefabs = s.Obj("Prefabs");
        MeshRenderer circle = s.Add<MeshRenderer>("Circle", prefabs.transform);
        circle.gameObject.AddComponent<TransformGesture>();
        circle.gameObject.AddComponent<CircleCollider2D>().radius = 5;
        circle.gameObject.AddComponent<Circle>();
        CustomPointerProxy cursor = s.Add<CustomPointerProxy>("Cursor", prefabs.transform);

        Canvas menu = s.Add<Canvas>("Menu", null, true);
        menu.gameObject.AddComponent<ShowMe>();
        ExamplesList list = s.Add<ExamplesList>("ExamplesList", menu.transform, true);
        s.Button("ExamplesButton", menu.transform, "Examples", list.ShowHide);
        list.Content = Rect(s.Obj("Content", list.transform, true).transform);
        foreach (string name in new[] { "Checkers", "Colors", "Cube" }) s.Text(name, list.Content, name);
        s.Text("KillMe", menu.transform, "Gone in 3 s").gameObject.AddComponent<KillMe>().Delay = 3;

        SpriteRenderer board = s.Sprite("Board", null, "Board");
        board.gameObject.AddComponent<PinnedTransformGesture>();
        board.gameObject.AddComponent<Board>();

        Colors colors = s.Add<Colors>("Colors");
        colors.Prefab = circle.transform;
        s.Obj("Container", colors.transform);

        TouchLayer sceneLayer = s.Add<TouchLayer>("Scene Camera");
        s.Add<TouchLayer>("Camera");
        LayerDelegate layerDelegate = s.Add<LayerDelegate>("Cube");
        layerDelegate.SceneCameraLayer = sceneLayer;
        layerDelegate.gameObject.AddComponent<Init>();
        s.Sprite("Display", layerDelegate.transform, "SceneCameraView").gameObject.AddComponent<RedirectInput>();
        s.Add<CursorManager>("Cursors").PointerProxy = cursor;

        s.Load(prefabs);
        return null;
    }
}
