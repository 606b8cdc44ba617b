/*
 * Drives a countdown widget: a bar slides across over a set time while a stripe mirrors it, a
 * needle turns one full circle, and the bar and clock blink once little time remains. Init must
 * run first, since it stores the default colors, builds the paused blink sequence and hides the
 * widget. Reset then builds the paused countdown tween that Play and Pause start and stop. When
 * the countdown ends, the colors are restored and the callback given to Init is invoked. Show and
 * Hide slide the widget vertically.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TimerController : MonoBehaviour {
	public Image bar;
	public Image clock;
	public Image needle;
	public Image stripe;

	private Color defBarColor;
	private Color defClockColor;

	private Tweener tweener;
	private Sequence blinkSeq;
	private TweenCallback callback;

	public void Init(TweenCallback action = null) {
		callback = action;
		defBarColor = bar.color;
		defClockColor = clock.color;

		blinkSeq = DOTween.Sequence();
		blinkSeq.Join(GetBlinkTweener(bar));
		blinkSeq.Join(GetBlinkTweener(clock));
		// Loops without end; ResetColor pauses it and restores the stored colors.
		blinkSeq.SetLoops(-1);
		blinkSeq.Pause();

		Hide(0);
	}

	private Tweener GetBlinkTweener(Image image) {
		Tweener tweener = DOTween.To(() => image.color, (color) => image.color = color, new Color(1.0f, 0.2f, 0.0f), 0.2f);
		tweener.SetEase(Ease.InFlash);

		return tweener;
	}

	private void ResetColor() {
		blinkSeq.Pause();

		bar.color = defBarColor;
		clock.color = defClockColor;
	}

	public void Reset(float timerSec, float hurrySec) {
		bar.rectTransform.anchoredPosition = Vector2.zero;
		stripe.rectTransform.anchoredPosition = Vector2.zero;
		needle.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);

		ResetColor();
		if(tweener != null) tweener.Kill();
	
		// Where the bar stops: with a clock 100 wide and a bar 30 wide it is 50 - 30 - 5 = 15.
		float targetX = clock.rectTransform.sizeDelta.x / 2 - bar.rectTransform.sizeDelta.x - 5;

		tweener = bar.rectTransform.DOAnchorPosX(targetX, timerSec).OnUpdate(() => {
			stripe.rectTransform.anchoredPosition = new Vector2(bar.rectTransform.anchoredPosition.x * -1, stripe.rectTransform.anchoredPosition.y);

			// With linear easing, progress is the fraction of time elapsed, from 0 to 1.
			float progress = bar.rectTransform.anchoredPosition.x / targetX; 
			needle.rectTransform.localRotation = Quaternion.Euler(0, 0, -360.0f * progress);

			// Blinking starts when hurrySec remain; timerSec 10 and hurrySec 3 start it at progress 0.7.
			if(!blinkSeq.IsPlaying() && progress >= (1.0f - hurrySec / timerSec)) blinkSeq.Play();
		}).SetEase(Ease.Linear).OnComplete(() => {
			ResetColor();

			if(callback != null) callback();
		});
		tweener.Pause();
	}

	public void Show(float duration, TweenCallback action = null) {
		gameObject.SetActive(true);

		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

		// Kills any running slide without completing it, so a pending Hide cannot deactivate the
		// widget after this Show.
		rectTransform.DOKill(false);
		rectTransform.DOAnchorPosY(50.0f, duration).SetEase(Ease.OutBack).OnComplete(action);
	}

	public void Hide(float duration, TweenCallback action = null) {
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();

		rectTransform.DOKill(false);
		rectTransform.DOAnchorPosY(-50.0f, duration).SetEase(Ease.OutBack).OnComplete(() => {
			gameObject.SetActive(false);
			if(action != null) action();
		});
	}

	public void Play() {
		tweener.Play();
	}

	public void Pause() {
		tweener.Pause();

		ResetColor();
	}
}
