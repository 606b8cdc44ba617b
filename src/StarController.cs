using UnityEngine;
using DG.Tweening;

/// <summary>
/// A star that flies to a target, runs the action on arrival and destroys itself.
/// </summary>
public class StarController : MonoBehaviour {

	public void Move(GameObject target, float duration, float delay, TweenCallback action) {
		transform.DOMove(target.transform.position, duration).SetEase(Ease.InQuad).SetDelay(delay).OnComplete(() => {
			if (action != null) action();
			Destroy(gameObject);
		});
	}
}
