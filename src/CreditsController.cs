/*
 * Shows and hides the credits panel by fading it through GameController and sliding its close
 * button. Init must run before Show or Hide, because both of them use gameController.
 */
using DG.Tweening;
using UnityEngine;

public class CreditsController : MonoBehaviour
{
    public RectTransform closeButton;

    private GameController gameController;

    public void Init(GameController gController)
    {
        gameController = gController;
        Hide(0f);
    }

    public void Show(float duration, TweenCallback action = null)
    {
        gameObject.SetActive(true);
        gameController.Fade(gameObject, 1, duration, 0);
        closeButton.DOAnchorPosY(100, duration).SetDelay(duration / 3).OnComplete(() =>
        {
            gameController.Highlighting(closeButton.gameObject);
            if (action != null)
            {
                action();
            }
        });
    }

    public void Hide(float duration, TweenCallback action = null)
    {
        gameController.Fade(gameObject, 0, duration, duration / 3, () =>
        {
            gameObject.SetActive(false);
            if (action != null)
            {
                action();
            }
        });

        // Stops a pending Show slide, so its OnComplete cannot highlight the button or run the
        // action while hiding.
        closeButton.DOKill(false);
        closeButton.DOAnchorPosY(-100, duration);
    }
}
