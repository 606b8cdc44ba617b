/*
 * Drives the options dialog. Init copies the sound flags from the shared PlayerData into the
 * toggles, hides the rate prompt once the player has rated, sets the localized labels, and either
 * shows the purchased state or wires the calculator lock to Buy and Cancel. It then hides the
 * dialog with a zero duration. Show fades a backdrop in before sliding the dialog down, and Hide
 * reverses that order. Most handlers disable input through GameController first and re-enable it
 * only in a tween or delayed callback, so taps cannot stack during animations.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class OptionController : MonoBehaviour {

	public RectTransform dialog;
	public GameObject closeButton;
	public RectTransform cat;
	public Toggle bgmToggle;
	public Toggle seToggle;
	public RectTransform rate;
	public Text rateLabel;
	public Image banner;
	public Button restoreButton;
	public Text priceLabel;
	public Sprite bannerPurchased;
	public CalculatorLockController calculatorLock;
	public Text restoreLabel;
	public Text policyLabel;
	public Text creditsLabel;
	public Text developerLabel;

	private GameController gameController;
	private PlayerData playerData;
	/// <summary>
	/// Looping bounce tween for the cat icon. It is created once in Init and only paused or played
	/// afterwards, so Init must run before Show or Hide.
	/// </summary>
	private Tweener twCat;

	public void Init(GameController gController){
		gameController = gController;
		playerData = gameController.GetPlayerData();
		bgmToggle.isOn = playerData.bgm;
		seToggle.isOn = playerData.se;
		cat.gameObject.SetActive(!playerData.rated);
		rate.gameObject.SetActive(!playerData.rated);
		rateLabel.text = gameController.GetLocalizeText("rate");
		// SetLoops(-1) repeats forever. The tween is paused at once, so it only runs while the
		// dialog is visible and the cat is still active.
		twCat = cat.DOPunchAnchorPos(new Vector2(0, 5), 1, 3).SetEase(Ease.InQuad).SetLoops(-1);
		twCat.Pause();
		// Players who already bought skip the lock setup. PurchaseFinish swaps the banner and also
		// re-enables input.
		if(playerData.purchased){
			PurchaseFinish();
		}else{
			calculatorLock.Init(Buy, Cancel);
			calculatorLock.Hide(0, null);
		}
		// The restore button is hidden on Android, because Purchaser.RestorePurchases only starts
		// a restore on iOS and macOS.
		if(Application.platform == RuntimePlatform.Android){
			restoreButton.gameObject.SetActive(false);
		}
		restoreLabel.text = gameController.GetLocalizeText("restore");
		policyLabel.text = gameController.GetLocalizeText("policy");
		creditsLabel.text = gameController.GetLocalizeText("credits");
		developerLabel.text = gameController.GetLocalizeText("developer");
		// Starts a zero-length slide to y 1000 and a fade, which ends with the object inactive,
		// the starting state that Show expects.
		Hide(0);
	}

	public void Show(float duration, TweenCallback action=null){
		gameObject.SetActive(true);
		// The cat bounce only resumes while the cat has not been removed by rating.
		if(cat.gameObject.activeSelf){
			twCat.Play();
		}
		// The backdrop fades to 0.85 alpha first. The swish and the 0.4 s-style slide start only
		// when that fade completes, and the caller's action runs after the slide, once the close
		// button is highlighted.
		gameController.Fade(gameObject, 0.85f, duration, 0, () => {
			gameController.PlaySE("Swish", 0.4f, 1, 0);
			dialog.DOAnchorPosY(0, duration).SetEase(Ease.OutBack).OnComplete(() => {
				gameController.Highlighting(closeButton, 1.0f);
				if(action != null){
					action();
				}
			});
		});
	}
	public void Hide(float duration, TweenCallback action=null){
		// Stops tweens on the close button and resets its scale to 1, so it is not left
		// mid-highlight.
		closeButton.transform.DOKill();
		closeButton.transform.localScale = Vector2.one;
		// Reverse of Show: slide up to y 1000, then fade out, then deactivate the object and run
		// the action.
		dialog.DOAnchorPosY(1000, duration).SetEase(Ease.InBack).OnComplete(() => {
			if(cat.gameObject.activeSelf){
				twCat.Pause();
			}
			gameController.Fade(gameObject, 0, duration, 0, () => {
				gameObject.SetActive(false);
				if(action != null){
					action();
				}
			});
		});
	}

	public void Close(){
		// Input is not re-enabled here. Control passes to GameController.ShowHome after the 0.3 s
		// hide finishes.
		gameController.SetEnable(false);
		gameController.PlaySE("Ok", 0.8f, 1, 0);
		Hide(0.3f, gameController.ShowHome);
	}

	public void ChangeBGM(bool flg){
		gameController.PlaySE("Click", 0.4f, 1, 0);
		playerData.bgm = flg;
		gameController.SavePlayerData();
		// The flag is stored and saved first, then GameController.ResetBGMMute is called to apply
		// it.
		gameController.ResetBGMMute();
	}
	public void ChangeSE(bool flg){
		playerData.se = flg;
		gameController.PlaySE("Incorrect", 1, 1, 0);
		gameController.SavePlayerData();
	}

	public void Policy(){
		gameController.SetEnable(false);
		gameController.PlaySE("Click", 0.4f, 1, 0);
		// The URL opens 0.45 s after the click sound starts, and input is re-enabled in the same
		// callback.
		DOVirtual.DelayedCall(0.45f, () => {
			Application.OpenURL(gameController.GetLocalizeText("policyURL"));
			gameController.SetEnable(true);
		});
	}
	public void Developer(){
		gameController.SetEnable(false);
		gameController.PlaySE("Click", 0.4f, 1, 0);
		DOVirtual.DelayedCall(0.45f, () => {
			gameController.MoveToDeveloper();
			gameController.SetEnable(true);
		});
	}

	public void Rate(){
		gameController.SetEnable(false);
		// Rated is saved immediately, so later Init calls keep the cat and the rate prompt hidden.
		playerData.rated = true;
		gameController.SavePlayerData();
		gameController.ShowTapEffect(cat.transform.position, 1);
		gameController.Meow();
		// The looping bounce and any other cat tweens are stopped before the spin and slide, so
		// they do not fight over the anchor position.
		twCat.Pause();
		cat.DOKill();
		// Sequence: the rate prompt shrinks over 0.3 s, then the cat spins 360 degrees while
		// moving to x -200 over 0.7 s, then the store opens and both objects are hidden.
		rate.DOScale(Vector2.zero, 0.3f).OnComplete(() => {
			cat.DOLocalRotate(new Vector3(0, 0, 360), 0.7f, RotateMode.LocalAxisAdd).SetEase(Ease.InQuad);
			cat.DOAnchorPosX(-200, 0.7f).SetEase(Ease.InQuad).OnComplete(() => {
				gameController.MoveToStore();
				cat.gameObject.SetActive(false);
				rate.gameObject.SetActive(false);
				gameController.SetEnable(true);
			});
		});
	}

	public void Confirm(){
		// Opens the calculator lock. Its Buy and Cancel callbacks, wired in Init, return to the
		// private methods below.
		gameController.SetEnable(false);
		gameController.PlaySE("Ok", 0.8f, 1, 0);
		calculatorLock.Reset();
		calculatorLock.Show(0.3f, () => {
			gameController.SetEnable(true);
		});
	}
	private void Buy(){
		gameController.SetEnable(false);
		gameController.PlaySE("Ok", 0.8f, 1, 0);
		// Input stays disabled while the lock hides and GameController.Buy takes over.
		// PurchaseFinish or PurchaseCancel re-enable it afterwards.
		calculatorLock.Hide(0.2f, gameController.Buy);
	}
	private void Cancel(){
		gameController.SetEnable(false);
		gameController.PlaySE("Click", 0.4f, 1, 0);
		calculatorLock.Hide(0.2f, () => {
			gameController.SetEnable(true);
		});
	}
	/// <summary>
	/// Only restores input, because starting a purchase changed nothing else in the dialog.
	/// </summary>
	public void PurchaseCancel(){
		gameController.SetEnable(true);
	}
	/// <summary>
	/// Shows the purchased banner with its Button and Shadow disabled, and hides the price and
	/// restore controls. Init also calls this for players who bought earlier.
	/// </summary>
	public void PurchaseFinish(){
		banner.sprite = bannerPurchased;
		banner.GetComponent<Button>().enabled = false;
		banner.GetComponent<Shadow>().enabled = false;
		priceLabel.gameObject.SetActive(false);
		restoreButton.gameObject.SetActive(false);
		gameController.SetEnable(true);
	}
	/// <summary>
	/// Receives the localized store price, which Purchaser sends through
	/// GameController.SetPriceText once the store is initialized.
	/// </summary>
	public void SetPriceText(string str){
		priceLabel.text = str;
	}
}
