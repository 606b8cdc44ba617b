/*
 * Animates a reward panel in two stages: the ring cat is shown, reset with a count and its quota,
 * while the count is below that quota, and a gift box takes its place once the quota is reached.
 * Reset rebuilds the starting state and picks the stage. SetBoxActive swaps the ring cat for the
 * box, and OpenBox plays the opening animation and hides the box before running the caller's
 * callback. Show and Hide scale the whole panel in and out.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class GiftController : MonoBehaviour {

	public Button box;
	public RingCatController ringCat;
	public ParticleSystem twinkleEffect;

	private DateTime openTime;

    /// <summary>
    /// Hides at once with zero duration, so the panel starts inactive and scaled to zero.
    /// </summary>
    public void Init() {
		Hide(0f);
    }

	/// <summary>
	/// Kills the box's running tweens first, so the endless jump loop from SetBoxActive or a
	/// half-finished open cannot keep moving it after its position, rotation and scale are
	/// restored.
	/// </summary>
	public void Reset(int num, int quota) {
		ringCat.Reset();

		box.interactable = false;
		box.image.color = new Color(0.27f, 0.27f, 0.5f, 1f);
		var boxRectTransform = box.GetComponent<RectTransform>();
		boxRectTransform.DOKill();
		boxRectTransform.anchoredPosition = Vector2.zero;
		boxRectTransform.localRotation = Quaternion.Euler(Vector3.zero);
		boxRectTransform.localScale = new Vector2(0.5f, 0.5f);
		box.gameObject.SetActive(true);

		// For example num 3 of quota 5 shows the ring cat. Num 5 or more goes straight to the box
		// with zero duration, so the box is interactable in the same call.
		if (num < quota) {
			ringCat.ResetAmount(num, quota);
			ringCat.Show(0f);
		} else {
			SetBoxActive(0f);
		}
    }

	/// <summary>
	/// Any earlier scale tween is killed, so a Show that starts during a Hide wins and that Hide's
	/// deactivation callback never fires.
	/// </summary>
	public void Show(float duration, TweenCallback action = null) {
		var rectTransform = GetComponent<RectTransform>();

		gameObject.SetActive(true);

		rectTransform.DOKill();
		rectTransform.DOScale(Vector2.one, duration).SetEase(Ease.OutBack).OnComplete(action);
    }

    /// <summary>
    /// The object is deactivated only in the completion callback, so it stays visible for the whole
    /// shrink. The caller's action runs after that.
    /// </summary>
    public void Hide(float duration, TweenCallback action = null) {
		var rectTransform = GetComponent<RectTransform>();

		rectTransform.DOKill();
        rectTransform.DOScale(Vector2.zero, duration).SetEase(Ease.InBack).OnComplete(() => {
			gameObject.SetActive(false);
            action?.Invoke();
        });
    }

	public GameObject GetRingCatFace() {
		return ringCat.GetFace();
	}

	public void PunchRingCatFace() {
		ringCat.PunchFace();
	}

	public void UpdateNum(int num, float duration, TweenCallback action = null) {
		ringCat.UpdateAmount(num, duration, action);
	}

	/// <summary>
	/// The box is enabled for input only after its scale tween completes, so it cannot be tapped
	/// while it is still growing.
	/// </summary>
	public void SetBoxActive(float duration, TweenCallback action = null) {
		ringCat.Hide(duration / 2f);
		DOTween.To(() => { return box.image.color; },
                   (n) => { box.image.color = n; },
            new Color(0.5f, 0.5f, 0.5f, 1), duration);

		var boxRectTransform = box.GetComponent<RectTransform>();
		// Loops forever, and only a DOKill on the box's RectTransform, as in Reset and OpenBox,
		// stops it.
		boxRectTransform.DOJumpAnchorPos(boxRectTransform.localPosition, 25f, 1, 1).SetEase(Ease.InOutQuad).SetLoops(-1);

		box.transform.DOScale(Vector2.one, duration).OnComplete(() => {
			twinkleEffect.transform.position = box.transform.position;
			twinkleEffect.Play();
			box.interactable = true;
			action?.Invoke();
		});
	}

	/// <summary>
	/// The colour tween runs for 1.2 s, while the scale takes 1 s and then a 0.2 s burst to 2x.
	/// Both finish at 1.2 s, when the box is deactivated and the action runs.
	/// </summary>
	public void OpenBox(TweenCallback action = null) {
		twinkleEffect.Stop();

		DOTween.To(() => { return box.image.color; },
				   (n) => { box.image.color = n; },
			new Color(1, 1, 1, 1), 1.2f).SetEase(Ease.InQuad);

		var rect = box.GetComponent<RectTransform>();
		rect.DOKill();
		rect.DOPunchRotation(new Vector3(0, 0, 10), 1f, 10);
        rect.DOScale(new Vector2(0.6f, 0.6f), 1f).OnComplete(() => {
			rect.DOScale(new Vector2(2f, 2f), 0.2f).SetEase(Ease.InQuad).OnComplete(() => {
				box.gameObject.SetActive(false);
				action?.Invoke();
			});
		});
	}
}
