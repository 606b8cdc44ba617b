/*
 * Drives the title screen: option, ranking and collection buttons slide along x with back-eased
 * tweens, and the play button starts a game. Init must run before Show, because Show reads the
 * player data that Init fetches. Pressing play calls SetEnable(false) on the game controller,
 * hides this screen over 0.3 s, and then calls GameStart.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeController : MonoBehaviour {

    public PlayButtonController playButton;
    public RectTransform optionButton;
    public RectTransform rankingButton;
    public RectTransform collectionButton;
    public Text bestLabel;
    /// <summary>
    /// Shown and hidden on request through ShowIndicator and HideIndicator, independently of the
    /// button tweens.
    /// </summary>
    public ActivityIndicator indicator;

    private GameController gameController;
    private PlayerData playerData;

    public void Init(GameController gController) {
        gameController = gController;
        playerData = gameController.GetPlayerData();

        playButton.transform.position = new Vector2(0, -0.5f);
        playButton.Init(gameController, () => {
			gameController.SetEnable(false);
            Hide(0.3f, gameController.GameStart);
        });
    }

    public void Show(float duration, TweenCallback action = null) {
        gameObject.SetActive(true);

        optionButton.gameObject.SetActive(true);
        optionButton.DOAnchorPosX(45f, duration).SetEase(Ease.OutBack);

        // The best score label and the ranking button appear only once a best score above zero
        // exists.
        if (playerData.best > 0) {
            bestLabel.text = playerData.best.ToString();
            rankingButton.gameObject.SetActive(true);
            rankingButton.DOAnchorPosX(60f, duration).SetEase(Ease.OutBack);
        }

        playButton.Show(duration, action);
    }

    /// <summary>
    /// The duration is used, but the action parameter is never invoked.
    /// </summary>
    public void ShowCollectionButton(float duration, TweenCallback action = null) {
        collectionButton.gameObject.SetActive(true);
        collectionButton.DOAnchorPosX(-60f, duration).SetEase(Ease.OutBack);
    }

	public void ShowIndicator() {
		indicator.Show();
	}

	public void HideIndicator() {
		indicator.Hide();
    }

	/// <summary>
	/// Only the option button's completion deactivates the whole screen. All three button tweens
	/// share one duration, so the other buttons finish at the same moment. The caller's action goes
	/// to the play button's Hide.
	/// </summary>
	public void Hide(float duration, TweenCallback action = null) {
        optionButton.DOAnchorPosX(-40f, duration).SetEase(Ease.InBack).OnComplete(()=>{
            optionButton.gameObject.SetActive(false);
            gameObject.SetActive(false);
        });
		collectionButton.DOAnchorPosX(60f, duration).SetEase(Ease.InBack).OnComplete(()=>{
			collectionButton.gameObject.SetActive(false);
		});
        rankingButton.DOAnchorPosX(-60f, duration).SetEase(Ease.InBack).OnComplete(()=>{
            rankingButton.gameObject.SetActive(false);
        });

        playButton.Hide(duration, action);
    }
}
