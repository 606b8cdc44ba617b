/*
 * Builds the examples scene in a fresh host for each test and checks its examples: the canvas
 * hidden for a moment, the examples list toggle, delayed destruction, twisting, circles that
 * merge, and a tap on the cube's display re-sent to a second camera layer. Objects are found by
 * name or type after each build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouchScript;
using TouchScript.Behaviors.Cursors;
using TouchScript.Examples.Colors;
using TouchScript.Examples.Cube;
using TouchScript.Layers;
using TouchScript.Pointers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ExamplesTests
{
    [Fact]
    public void E1_ShowMeHidesTheCanvasForHalfASecond()
    {
        var host = new Host(ExamplesScene.Build, Host.FrameTime);
        // Brackets the hide: the button must be absent at 0.4 s and back at 0.6 s, so the hide
        // outlasts 0.4 s and ends by 0.6 s.
        host.Run("wait 0.4");
        host.Run("look");
        Assert.DoesNotContain(host.Shown, go => go.name == "ExamplesButton");
        host.Run("wait 0.2");
        host.Run("look");
        Assert.Contains(host.Shown, go => go.name == "ExamplesButton");
    }

    [Fact]
    public void E2_ExamplesButtonTogglesTheListAndResetsItsScroll()
    {
        var host = new Host(ExamplesScene.Build);
        ExamplesList list = GameObject.Find("Menu").GetComponentsInChildren<ExamplesList>(true).Single();
        Assert.False(list.gameObject.activeSelf);
        foreach (bool shown in new[] { true, false })
        {
            // Moved away before each tap so that both the opening and the closing tap are checked
            // for putting the content back at zero.
            list.Content.localPosition = new Vector3(0, 250);
            host.Run("tap Menu/ExamplesButton");
            Assert.Equal(shown, list.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, list.Content.localPosition);
        }
    }

    [Fact]
    public void E3_KillMeDestroysItsObjectAfterTheDelay()
    {
        var host = new Host(ExamplesScene.Build);
        GameObject label = GameObject.Find("Menu/KillMe");
        // Waits until Time.time is 2.9, whatever the build took, then on to 3.1, bracketing the
        // delay; the checks rely on a destroyed object comparing equal to null.
        host.Wait(2.9f - Time.time);
        Assert.True(label != null);
        host.Wait(0.2f);
        Assert.True(label == null);
        Assert.Null(GameObject.Find("Menu/KillMe"));
    }

    [Fact]
    public void E4_TwistTurnsTheBoard()
    {
        var host = new Host(ExamplesScene.Build);
        GameObject board = GameObject.Find("Board");
        host.Twist(board, 90);
        Assert.Equal(90, board.transform.localRotation.eulerAngles.z, 1f);
    }

    [Fact]
    public void E5_CirclesSpawnAndMergeWhenDraggedTogether()
    {
        // A fixed seed keeps the spawned circles and their colours the same on every run.
        UnityEngine.Random.InitState(7);
        var host = new Host(ExamplesScene.Build);
        var palette = new[] { Color.blue, Color.cyan, Color.gray, Color.green, Color.magenta, Color.red, Color.white, Color.yellow, Color.black };
        Transform container = GameObject.Find("Colors/Container").transform;
        List<Circle> circles = container.GetComponentsInChildren<Circle>().ToList();
        Assert.Equal(10, circles.Count);
        Assert.All(circles, c => Assert.Contains(c.GetComponent<Renderer>().sharedMaterial.color, palette));
        Circle a = circles[0], b = circles[1];
        // Taken before the drag because the merge destroys both circles; the midpoint of blue and
        // red, for example, is (0.5, 0, 0.5, 1).
        Color expected = Color.Lerp(a.GetComponent<Renderer>().sharedMaterial.color, b.GetComponent<Renderer>().sharedMaterial.color, 0.5f);
        host.Drag(a.gameObject, b.transform.position - a.transform.position);
        Assert.True(a == null && b == null);
        // Two circles gone and one new: 10 − 2 + 1 = 9 children.
        Assert.Equal(9, container.childCount);
        Circle merged = container.GetComponentsInChildren<Circle>().Single(c => !circles.Contains(c));
        Assert.Equal(Mathf.Sqrt(2), merged.transform.localScale.x, 1e-4f);
        Assert.Equal(expected, merged.GetComponent<Renderer>().sharedMaterial.color);
    }

    [Fact]
    public void E6_DisplayTapIsRedirectedToTheSceneCameraWithItsCursorHidden()
    {
        var host = new Host(ExamplesScene.Build);
        TouchLayer[] layers = Object.FindObjectsOfType<TouchLayer>();
        LayerDelegate layerDelegate = Object.FindObjectOfType<LayerDelegate>();
        Assert.Equal(2, layers.Length);
        Assert.All(layers, l => Assert.Same(layerDelegate, l.Delegate));

        var pressed = new List<Pointer>();
        Action<Pointer> record = pressed.Add;
        // Subscribed only around the press, since this event is static and would keep recording
        // pointers after the test.
        TouchManager.PointerPressed += record;
        GameObject display = GameObject.Find("Cube/Display");
        Pointer tap = host.Press(display, display.transform.position);
        TouchManager.PointerPressed -= record;
        // Single demands exactly one pressed pointer besides the tap, the one the display re-sends
        // through its RedirectInput.
        Pointer redirected = pressed.Single(p => p != tap);
        Assert.Same(display.GetComponent<RedirectInput>(), redirected.InputSource);
        Assert.Equal("Scene Camera", redirected.Layer.name);
        Assert.Equal("Camera", tap.Layer.name);
        Transform cursors = Object.FindObjectOfType<CursorManager>().transform;
        // Cursors are named after pointer ids; the redirected pointer's cursor exists but is
        // inactive.
        Assert.False(cursors.Find("Cursor " + redirected.Id).gameObject.activeSelf);
        Assert.True(cursors.Find("Cursor " + tap.Id).gameObject.activeSelf);

        host.Release(display, tap);
        host.Wait(0.1f);
        Assert.Equal(0, cursors.childCount);
    }

    [Fact]
    public void LayerDelegateRefusesEachLayerTheOtherLayersPointers()
    {
        new Host(ExamplesScene.Build);
        LayerDelegate layerDelegate = Object.FindObjectOfType<LayerDelegate>();
        TouchLayer sceneLayer = GameObject.Find("Scene Camera").GetComponent<TouchLayer>(), cameraLayer = GameObject.Find("Camera").GetComponent<TouchLayer>();
        // One pointer has no input source, the other comes from the scene's RedirectInput; each
        // layer must accept exactly one of them.
        var own = new Pointer(1, null, Vector2.zero, null);
        var redirected = new Pointer(2, Object.FindObjectOfType<RedirectInput>(), Vector2.zero, null);
        Assert.False(layerDelegate.ShouldReceivePointer(sceneLayer, own));
        Assert.True(layerDelegate.ShouldReceivePointer(sceneLayer, redirected));
        Assert.True(layerDelegate.ShouldReceivePointer(cameraLayer, own));
        Assert.False(layerDelegate.ShouldReceivePointer(cameraLayer, redirected));
    }
}
