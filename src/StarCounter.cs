/*
 * Shows a number on a label, and scales the whole counter in and out. Add raises the number by one
 * and punches the label. Show and Hide each kill the counter's running tween first. Hide
 * deactivates the object once it has shrunk to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Counts the stars found in a game. Cats find it by the "StarCounter" tag.
/// </summary>
public class StarCounter : MonoBehaviour {
	public Text label;

	private int num;

	public void Add() {
		SetNum(num + 1);
		// Stopping the last punch and resetting the scale to one means quick taps always restart
		// from full size instead of drifting mid-punch.
		label.transform.DOKill();
		label.transform.localScale = Vector3.one;
		label.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0), 0.3f, 5, 1.0f);
	}

	public int GetNum() {
		return num;
	}

	public void SetNum(int n) {
		num = n;
		label.text = num.ToString();
	}

	public void Show(float duration) {
		transform.DOKill();
		gameObject.SetActive(true);
		transform.DOScale(Vector2.one, duration).SetEase(Ease.OutBack);
	}

	public void Hide(float duration) {
		transform.DOKill();
		transform.DOScale(Vector2.zero, duration).SetEase(Ease.InBack).OnComplete(() => {
			gameObject.SetActive(false);
		});
	}
}
