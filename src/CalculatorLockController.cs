using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The grown-ups' gate before a purchase: a sum of two numbers, typed in with the digit buttons.
/// </summary>
public class CalculatorLockController : MonoBehaviour {

	public Text questionLabel;
	public Text answerLabel;

	private TweenCallback okAction;
	private TweenCallback cancelAction;
	private int answer;
	private Tween fade;

	public void Init(TweenCallback ok, TweenCallback cancel) {
		okAction = ok;
		cancelAction = cancel;
	}

	/// <summary>
	/// Asks a new sum and clears the typed answer.
	/// </summary>
	public void Reset() {
		int a = Random.Range(10, 50);
		int b = Random.Range(10, 50);
		answer = a + b;
		questionLabel.text = a + " + " + b + " = ?";
		answerLabel.text = string.Empty;
	}

	public void Show(float duration, TweenCallback action = null) {
		gameObject.SetActive(true);
		FadeTo(1, duration, action);
	}

	public void Hide(float duration, TweenCallback action = null) {
		FadeTo(0, duration, () => {
			gameObject.SetActive(false);
			if (action != null) action();
		});
	}

	private void FadeTo(float alpha, float duration, TweenCallback action) {
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if (fade != null) fade.Kill();
		fade = DOTween.To(() => canvasGroup.alpha, (a) => canvasGroup.alpha = a, alpha, duration).OnComplete(action);
	}

	public void Type(int digit) {
		answerLabel.text += digit;
	}

	public void Ok() {
		if (answerLabel.text == answer.ToString()) {
			okAction();
		} else {
			Reset();
		}
	}

	public void Cancel() {
		cancelAction();
	}
}
