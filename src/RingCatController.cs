using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RingCatController : MonoBehaviour {

  const float MaxFillAmount = 0.95f;

  public Image body;
  public Image tale;
  public GameObject face;
  public RectTransform faceWrapper;
  public Text label;

  int maxAmount;

  public void Reset() {
    var rt = this.GetComponent<RectTransform>();
    gameObject.SetActive(false);
    rt.localScale = Vector2.zero;
  }

  public void Show(float duration, TweenCallback action = null) {
    var rt = this.GetComponent<RectTransform>();
    gameObject.SetActive(true);
    rt.DOKill();
    rt.DOScale(Vector2.one, duration).SetEase(Ease.OutBack).OnComplete(action);
  }

  public void Hide(float duration, TweenCallback action = null) {
    var rt = this.GetComponent<RectTransform>();
    rt.DOKill();
    rt.DOScale(Vector2.zero, duration).SetEase(Ease.OutQuad).OnComplete(delegate() {
      gameObject.SetActive(false);
      if (action != null) action();
    });
  }

  public GameObject GetFace() {
    return face;
  }

  public void PunchFace() {
    face.transform.DOKill();
    face.transform.localScale = Vector2.one;
    face.transform.DOPunchScale(new Vector2(0.2f, 0.2f), 0.6f, 10);
  }

  public void ResetAmount(int num, int max) {
    maxAmount = max;
    // Fill is the plain share of the quota capped at 0.95, as in UpdateAmount; max must be non-zero.
    body.fillAmount = Mathf.Min((float)num / maxAmount, MaxFillAmount);
    UpdateLabelAndFace(num);
  }

  public void UpdateAmount(int num, float duration, TweenCallback action = null) {
    float fillAmount = (float)num / maxAmount;
    // The plain ratio capped at 0.95, as in ResetAmount, e.g. 9 of 10 gives 0.9.
    if (fillAmount > MaxFillAmount) fillAmount = MaxFillAmount;
    body.DOFillAmount(fillAmount, duration)
      .SetEase(Ease.OutQuad)
      .OnUpdate(delegate() {
        int shownNum = Mathf.CeilToInt(maxAmount * body.fillAmount);
        // The label stays below the target, and not below zero, during the tween so the exact
        // target appears only on completion.
        if (shownNum >= num) shownNum = Mathf.Max(num - 1, 0);
        UpdateLabelAndFace(shownNum);
      }).OnComplete(delegate() {
        UpdateLabelAndFace(num);
        if (action != null) DOVirtual.DelayedCall(0.2f, action);
      });
  }

  void UpdateLabelAndFace(int num) {
    label.text = num + "/" + maxAmount;
    // The face turns one full revolution over a completely filled ring.
    faceWrapper.localRotation = Quaternion.Euler(0, 0, -360 * body.fillAmount);
  }
}
