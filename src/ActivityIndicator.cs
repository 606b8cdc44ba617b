/*
 * Spins the object a full turn about its local z axis each second, endlessly, until Hide kills it.
 */
using UnityEngine;
using DG.Tweening;

public class ActivityIndicator : MonoBehaviour {

	public void Show() {
		gameObject.SetActive(true);
		transform.DOKill();
		transform.DOLocalRotate(new Vector3(0, 0, -360), 1.0f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
	}

	public void Hide() {
		transform.DOKill();
		gameObject.SetActive(false);
	}
}
