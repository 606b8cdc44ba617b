/*
 * Fills a vertical energy bar toward a capacity of 25 and blinks it once full. Init must run
 * first, because it builds the looping blink sequence that Reset, Add, Show and Hide use. Add
 * raises total and the bar's vertical scale, and while the bar is blinking it ignores further
 * input. Hide pauses the blink and restores the default colors, and Show resumes blinking if the
 * bar is still full.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EnergyController : MonoBehaviour
{
    public Image frame;

    public Image bar;

    private int total;

    private Sequence blinkSeq;

    private Color defBarColor;

    private Color defFrameColor;

    public void Init()
    {
        defBarColor = bar.color;
        defFrameColor = frame.color;

        blinkSeq = DOTween.Sequence();
        // Joined tweens run together, flashing both bar and frame toward the color (1, 0.8, 0)
        // over 0.2 s on each loop.
        blinkSeq.Join(GetBlinkTweener(bar));
        blinkSeq.Join(GetBlinkTweener(frame));
        blinkSeq.SetLoops(-1);
        blinkSeq.Pause();
        // Hide(0) calls ResetColor, which needs blinkSeq, so the sequence is built before this
        // call.
        Hide(0);
    }

    private Tweener GetBlinkTweener(Image image)
    {
        Tweener tween = DOTween.To(() => image.color, (color) => image.color = color, new Color(1f, 0.8f, 0f), 0.2f);
        tween.SetEase(Ease.InFlash);
        return tween;
    }

    public void Reset()
    {
        bar.rectTransform.DOKill(false);
        bar.rectTransform.localScale = new Vector2(1, 0);
        ResetColor();
        total = 0;
    }

    private void ResetColor()
    {
        // Pausing leaves the tweens mid-flash, so the default colors are set back by hand.
        blinkSeq.Pause();
        bar.color = defBarColor;
        frame.color = defFrameColor;
    }

    public void Add(int num, float duration = 0.2f, TweenCallback action = null)
    {
        if (blinkSeq != null && blinkSeq.IsPlaying())
        {
            return;
        }
        total += num;
        // SetBlink clamps total before the scale is computed, so the bar never goes past full. For
        // example, a total of 20 plus 8 becomes 25, the scale becomes 1 and blinking starts.
        SetBlink();
        bar.rectTransform.DOKill(false);
        // The vertical scale is total / 25, so a total of 10 gives 0.4.
        bar.rectTransform.DOScale(new Vector2(1, total / 25f), duration).OnComplete(action);
    }

    private void SetBlink()
    {
        if (total >= 25)
        {
            total = 25;
            blinkSeq.Play();
        }
    }

    public void Show(float duration, TweenCallback action = null)
    {
        SetBlink();
        RectTransform rt = GetComponent<RectTransform>();
        rt.DOKill(false);
        gameObject.SetActive(true);
        rt.DOAnchorPosX(-40, duration).SetEase(Ease.OutBack).OnComplete(action);
    }

    public void Hide(float duration, TweenCallback action = null)
    {
        ResetColor();
        RectTransform rt = GetComponent<RectTransform>();
        rt.DOKill(false);
        rt.DOAnchorPosX(40, duration).SetEase(Ease.InBack).OnComplete(
            () =>
            {
                gameObject.SetActive(false);
                if (action != null)
                {
                    action();
                }
            }
            );
    }

    public bool IsMax()
    {
        return total >= 25;
    }
}
