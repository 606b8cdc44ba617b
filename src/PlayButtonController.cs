/*
 * Animated play button. Init records the button's resting anchored position and the callback to
 * run after a click. Click plays sounds, switches to the play BGM, disables the button, and makes
 * a short dip back to that position, firing the callback when it lands. Show scales the button in
 * and re-enables it, while Hide scales it out and deactivates it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PlayButtonController : MonoBehaviour {

	public RectTransform button;

	private GameController gameController;
	private TweenCallback callback;
	/// <summary>
	/// Resting anchored position captured in Init. The click hop returns to this point.
	/// </summary>
	private Vector2 defPos;

	public void Init(GameController gController, TweenCallback action=null){
		gameController = gController;
		callback = action;
		defPos = button.anchoredPosition;
	}

	public void Click(){
		gameController.PlaySE("Ok", 0.8f, 1, 0);
		gameController.PlayBGM("BgmPlay", 0.4f, true);
		gameController.ShowTapEffect(transform.position, 1);
		var rect = GetComponent<RectTransform>();
		// Stops tweens on this transform and resets its scale to 1 before the hop.
		transform.DOKill();
		rect.localScale = Vector2.one;
		// Disabled so repeat taps cannot start another hop. The completion of Show turns it back
		// on.
		button.GetComponent<Button>().interactable = false;
		// Jump power -8 with one jump makes the button dip and return to defPos in 0.3 s. The Init
		// callback runs afterwards and may be null.
		button.DOJumpAnchorPos(defPos, -8, 1, 0.3f).OnComplete(callback);
	}
	public void SetInteractable(bool flg){
		button.GetComponent<Button>().interactable = flg;
	}

	public void Show(float duration, TweenCallback action=null){
		// DOKill comes first, so a Show during an unfinished Hide does not later deactivate the
		// object.
		transform.DOKill();
		gameObject.SetActive(true);
		transform.DOScale(Vector2.one, duration).SetEase(Ease.OutBack).OnComplete(() => {
			// The button becomes interactable only once it is fully scaled in.
			SetInteractable(true);
			gameController.Highlighting(gameObject, 1.0f);
			if(action != null){
				action();
			}
		});
	}
	public void Hide(float duration, TweenCallback action=null){
		transform.DOKill();
		transform.DOScale(Vector2.zero, duration).SetEase(Ease.InBack).OnComplete(() => {
			gameObject.SetActive(false);
			if(action != null){
				action();
			}
		});
	}
}
