/*
 * Runs a fill meter that calls an action once it has filled for a given duration, and fades the
 * panel away. Show and Hide both call Reset first, so a tween left over from the other cannot
 * finish late and toggle the object. The GameObject needs a CanvasGroup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChildLockController : MonoBehaviour
{
    public Image meter;

    private Sequence sequence;


    public void Show(TweenCallback action, float duration = 2f, bool active = false)
    {
        Reset();
        meter.fillAmount = 0f;
        // Restores the opacity that an earlier Hide may have faded to zero.
        GetComponent<CanvasGroup>().alpha = 1;
        gameObject.SetActive(true);

        meter.DOFillAmount(1f, duration).SetEase(Ease.OutQuad).OnComplete(
            () =>
            {
                action();
                // When active is set, the panel stays visible and the meter pulses in an endless
                // loop until the next Reset kills it.
                if (active)
                {
                    meter.transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0f), 0.5f, 1, 1f).SetLoops(-1);
                }
                gameObject.SetActive(active);
            });
    }

    public void Hide(float duration = 0.5f)
    {
        Reset();
        sequence = DOTween.Sequence();
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        sequence.Append(DOTween.To(() => canvasGroup.alpha, (a) => canvasGroup.alpha = a, 0, duration).OnComplete(
            () =>
            {
                gameObject.SetActive(false);
            }));
    }

    private void Reset()
    {
        meter.DOKill(false);
        meter.transform.DOKill(false);
        meter.transform.localScale = Vector3.one;
        if (sequence != null)
        {
            sequence.Kill(false);
        }
    }
}
