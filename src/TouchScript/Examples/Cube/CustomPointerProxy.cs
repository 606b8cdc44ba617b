using TouchScript.Behaviors.Cursors;
using TouchScript.Pointers;

namespace TouchScript.Examples.Cube
{

    /// <summary>
    /// Custom PointerCursor implementation which hides the pointer if input has come from redirect input.
    /// </summary>
    public class CustomPointerProxy : PointerCursor
    {
        protected override void updateOnce(IPointer pointer)
        {
            // The cursor is hidden before the base update runs, so redirected pointers never show
            // one.
            if (pointer.InputSource is RedirectInput) Hide();
            base.updateOnce(pointer);
        }
    }
}
