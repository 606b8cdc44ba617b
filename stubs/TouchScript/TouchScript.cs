// Stand-in for the TouchScript input library: pointers, a dispatcher (TouchManager) that offers each
// pointer to the scene's touch layers in turn, each through its delegate where it has one, the
// gestures that the game and its examples use, and a cursor manager that makes a cursor from its
// proxy prefab for each pointer. The host's input makes the pointers.
using System;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using TouchScript.InputSources;
using TouchScript.Layers;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript.InputSources
{
    public interface IInputSource
    {
    }
}

namespace TouchScript.Pointers
{
    public interface IPointer
    {
        int Id { get; }
        IInputSource InputSource { get; }
        Vector2 Position { get; }
    }

    public class Pointer : IPointer
    {
        public Pointer(int id, IInputSource inputSource, Vector2 position, GameObject target)
        {
            Id = id;
            InputSource = inputSource;
            Position = position;
            Target = target;
        }

        public int Id { get; }
        public IInputSource InputSource { get; }
        public Vector2 Position { get; internal set; }

        // The object under the pointer, and the layer that took the pointer.
        public GameObject Target { get; }
        public TouchLayer Layer { get; internal set; }
    }
}

namespace TouchScript.Layers
{
    public interface ILayerDelegate
    {
        bool ShouldReceivePointer(TouchLayer layer, IPointer pointer);
    }

    public class TouchLayer : MonoBehaviour
    {
        public ILayerDelegate Delegate { get; set; }
    }
}

namespace TouchScript
{
    public static class TouchManager
    {
        // Raised after the layers were offered the pointer.
        public static event Action<Pointer> PointerPressed;
        public static event Action<Pointer> PointerReleased;

        public static void Press(Pointer pointer)
        {
            // Layers are tried in the order FindObjectsOfType returns them, and the first one
            // whose delegate accepts takes the pointer, or the first one with no delegate, with no
            // hit test. In TouchScript the layer manager's order decides, and each layer hit-tests
            // the pointer itself.
            foreach (TouchLayer layer in UnityEngine.Object.FindObjectsOfType<TouchLayer>())
            {
                if (layer.Delegate != null && !layer.Delegate.ShouldReceivePointer(layer, pointer)) continue;
                pointer.Layer = layer;
                foreach (Gesture g in Gestures(pointer)) g.OnPress(pointer);
                break;
            }
            PointerPressed?.Invoke(pointer);
        }

        public static void Move(Pointer pointer, Vector2 position)
        {
            Vector2 previous = pointer.Position;
            pointer.Position = position;
            foreach (Gesture g in Gestures(pointer)) g.OnMove(pointer, previous);
        }

        public static void Release(Pointer pointer)
        {
            foreach (Gesture g in Gestures(pointer)) g.OnRelease(pointer);
            PointerReleased?.Invoke(pointer);
        }

        /// <summary>
        /// Only enabled gestures on the target object itself get the pointer. In TouchScript,
        /// gestures on the target's parents receive it as well.
        /// </summary>
        private static IEnumerable<Gesture> Gestures(Pointer pointer) =>
            pointer.Layer == null || pointer.Target == null ? Enumerable.Empty<Gesture>() : pointer.Target.GetComponentsInChildren<Gesture>().Where(g => g.gameObject == pointer.Target && g.isActiveAndEnabled).ToList();
    }
}

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Idle,
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed,
            Recognized,
        }

        [NonSerialized]
        private GestureState state;

        [NonSerialized]
        protected Pointer pointer;

        public GestureState State
        {
            get => state;
            protected set => state = value;
        }

        // Stops following the pointer.
        public void Cancel(bool cancelPointers, bool returnPointers)
        {
            // Both flags are ignored in this stub. In TouchScript they decide whether the
            // gesture's pointers are also cancelled or handed back to the system.
            State = GestureState.Cancelled;
            pointer = null;
        }

        internal virtual void OnPress(Pointer p)
        {
            pointer = p;
            State = GestureState.Possible;
        }

        internal virtual void OnMove(Pointer p, Vector2 previous)
        {
        }

        internal virtual void OnRelease(Pointer p)
        {
            if (p != pointer) return;
            pointer = null;
            State = State == GestureState.Began || State == GestureState.Changed ? GestureState.Ended : GestureState.Idle;
        }

        // Began on the first move of the pointer, Changed on the next ones.
        protected bool Follow(Pointer p)
        {
            if (p != pointer) return false;
            State = State == GestureState.Began || State == GestureState.Changed ? GestureState.Changed : GestureState.Began;
            return true;
        }
    }

    public class PressGesture : Gesture
    {
        public event EventHandler<EventArgs> Pressed;

        internal override void OnPress(Pointer p)
        {
            base.OnPress(p);
            State = GestureState.Recognized;
            Pressed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace TouchScript.Gestures.TransformGestures
{
    // A drag: the object follows its pointer.
    public class TransformGesture : Gesture
    {
        internal override void OnMove(Pointer p, Vector2 previous)
        {
            // The pointer's screen delta is added straight to the world position. TouchScript's
            // TransformGesture converts it through a projection, and it can also rotate and scale
            // with several pointers.
            if (Follow(p)) transform.position += (Vector3)(p.Position - previous);
        }
    }

    // A turn about the object's position, by the angle its pointer sweeps around it.
    public class PinnedTransformGesture : Gesture
    {
        public event EventHandler<EventArgs> Transformed;

        public float DeltaRotation { get; private set; }

        public Vector3 RotationAxis => Vector3.forward;

        internal override void OnMove(Pointer p, Vector2 previous)
        {
            if (!Follow(p)) return;
            Vector2 center = transform.position;
            Vector2 from = previous - center;
            Vector2 to = p.Position - center;
            DeltaRotation = MathF.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * Mathf.Rad2Deg;
            Transformed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace TouchScript.Behaviors.Cursors
{
    public class PointerCursor : MonoBehaviour
    {
        internal void Init(IPointer pointer) => updateOnce(pointer);

        // Shows the cursor at its pointer.
        protected virtual void updateOnce(IPointer pointer)
        {
            transform.position = pointer.Position;
        }

        public void Hide() => gameObject.SetActive(false);
    }

    // Makes a cursor from its proxy prefab for each pointer and reports it.
    public class CursorManager : MonoBehaviour
    {
        public PointerCursor PointerProxy;

        private readonly Dictionary<Pointer, PointerCursor> cursors = new Dictionary<Pointer, PointerCursor>();

        private void OnEnable()
        {
            TouchManager.PointerPressed += Add;
            TouchManager.PointerReleased += Remove;
        }

        private void OnDisable()
        {
            TouchManager.PointerPressed -= Add;
            TouchManager.PointerReleased -= Remove;
        }

        private void Add(Pointer pointer)
        {
            PointerCursor cursor = Instantiate(PointerProxy);
            cursor.name = "Cursor " + pointer.Id;
            cursor.transform.SetParent(transform, false);
            cursor.Init(pointer);
            cursors[pointer] = cursor;
            Console.WriteLine("[cursor] pointer " + pointer.Id + (pointer.InputSource == null ? "" : " from " + pointer.InputSource.GetType().Name)
                + " on layer " + (pointer.Layer == null ? "(none)" : pointer.Layer.name) + ": " + (cursor.gameObject.activeSelf ? "shown at " + pointer.Position : "hidden"));
        }

        private void Remove(Pointer pointer)
        {
            if (cursors.Remove(pointer, out PointerCursor cursor)) Destroy(cursor.gameObject);
        }
    }
}
