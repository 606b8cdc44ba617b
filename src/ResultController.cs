/*
 * Drives the end-of-game result screen as a chain of DOTween completion callbacks. Show drops in
 * the time's-up banner, then the score label and sun burst, and CountUp animates the score before
 * showing the best label and calling ShowGift. ShowGift adds collected stars to the saved count,
 * capped at the level quota, and AddStarsToGift flies them into the gift one at a time. It then
 * either makes the box openable or calls Finish to bring in the share, home and play buttons. Init
 * must run first, since every method uses the game controller.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResultController : MonoBehaviour {

  public RectTransform sunBurst;
  public Text scoreLabel;
  public Text bestLabel;
  public GiftController gift;
  public RectTransform homeButton;
  public RectTransform shareButton;

  public StarCounter starCounter;
  public StarController starController;

  public PlayButtonController playButton;
  public RectTransform timesUp;

  public PresentController present;
  public ParticleSystem sparkEffect;
  public ParticleSystem awardEffect;

  GameController gameController;
  PlayerData playerData;

  int quotaStars;
  int beforeStars;
  int afterStars;

  /// <summary>
  /// Hiding with zero duration leaves the screen inactive at start; the play button disables input
  /// and starts the game only after a 0.3 second hide.
  /// </summary>
  public void Init(GameController gController) {
    gameController = gController;
    playerData = gameController.GetPlayerData();
    gift.Init();
    present.Init(gameController);
    playButton.Init(
      gameController,
      delegate() {
        gameController.SetEnable(false);
        Hide(0.3f, gameController.GameStart);
      }
    );
    Hide(0);
  }

  public void Hide(float duration, TweenCallback action = null) {
    gift.Hide(duration);
    playButton.Hide(duration);
    
    // Each DOKill stops any show tween still running, so hiding mid-show does not fight it.
    sunBurst.DOKill();
    sunBurst.DOScale(Vector2.zero, duration).OnComplete(delegate() {
      sunBurst.gameObject.SetActive(false);
      scoreLabel.gameObject.SetActive(false);
      bestLabel.gameObject.SetActive(false);
      shareButton.gameObject.SetActive(false);
      homeButton.gameObject.SetActive(false);
      timesUp.gameObject.SetActive(false);
    });

    scoreLabel.rectTransform.DOKill();
    scoreLabel.rectTransform.DOScale(Vector2.zero, duration);

    gameController.Fade(bestLabel.gameObject, 0, duration);

    shareButton.DOKill();
    shareButton.DOAnchorPosX(40.0f, duration).SetEase(Ease.InBack);

    homeButton.DOKill();
    homeButton.DOAnchorPosX(-40.0f, duration).SetEase(Ease.InBack);

    timesUp.DOAnchorPosY(-800.0f, duration).SetEase(Ease.InBack);
    gameController.Fade(gameObject, 0, duration, duration, delegate() {
      gameObject.SetActive(false);
      if (action != null) action();
    });
  }

  public void Show(int score, bool isNewRecord) {
    gameObject.SetActive(true);
    gameController.StopBGM(0);
    gameController.PlaySE("TimesUp", 0.6f);
    gameController.Fade(gameObject, 0.85f, 0.6f, 0.2f);

    // The banner starts offscreen at -800, rises to 0, waits 0.4 seconds and drops back before the
    // score appears.
    timesUp.anchoredPosition = new Vector2(0, -800.0f);
    timesUp.gameObject.SetActive(true);
    timesUp.DOKill();
    timesUp.DOPunchRotation(new Vector3(0, 0, 30.0f), 1.2f, 20, 1).SetEase(Ease.OutExpo);
    timesUp.DOAnchorPosY(0, 0.4f).SetEase(Ease.OutExpo).OnComplete(delegate() {
      gameController.PlayBGM("BgmGameover", 0.6f);
      timesUp.DOAnchorPosY(-800.0f, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(delegate() {
        timesUp.gameObject.SetActive(false);

        scoreLabel.DOKill();
        scoreLabel.text = "0";
        scoreLabel.gameObject.SetActive(true);
        scoreLabel.rectTransform.DOScale(Vector2.one, 0.3f).SetEase(Ease.InBack);

        sunBurst.DOKill();
        sunBurst.localRotation = Quaternion.Euler(Vector3.zero);
        sunBurst.localScale = Vector2.zero;
        sunBurst.gameObject.SetActive(true);
        sunBurst.DOScale(Vector2.one, 0.6f).OnComplete(delegate() {
          CountUp(score, isNewRecord);
        });
        // A loop count of -1 spins the sun burst forever, until a DOKill in Hide or the next Show
        // stops it.
        sunBurst.DOLocalRotate(new Vector3(0, 0, -360), 20, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
      });
    });
  }

  void CountUp(int score, bool isNewRecord) {
    // Small scores count faster: a score of 4 takes 0.4 seconds, 0 takes none, and anything above
    // 10 takes one second.
    float duration = 1;
    if (score <= 10) {
      duration = score / 10.0f;
    }
    int num = 0;
    DOTween.To(() => num, n => { num = n; }, score, duration).OnUpdate(delegate () {
      scoreLabel.text = num.ToString();
      // Pitch rises with the shown number, from 0.8 at 0 to 0.9 at 100.
      gameController.PlaySE("CountUp", 0.3f, 0.8f + num * 0.001f, 1);
    }).OnComplete(delegate() {
      // Setting the final text here makes the label end on the exact score.
      scoreLabel.text = score.ToString();
      var spark = Instantiate(sparkEffect);
      spark.transform.position = scoreLabel.transform.position;
      spark.transform.localScale = Vector3.one * 0.7f;
      spark.transform.SetParent(gameController.transform);
      // A best of 0 shows no best label; every branch ends in ShowGift.
      if (playerData.best > 0) {
        if (isNewRecord) {
          var award = Instantiate(awardEffect);
          award.transform.SetParent(gameController.transform);
          gameController.PlaySE("Applause");
          bestLabel.text = "NEW RECORD!";
          bestLabel.rectTransform.localScale = Vector2.zero;
          bestLabel.rectTransform.DOScale(Vector2.one, 0.4f).SetEase(Ease.OutElastic).OnComplete(delegate() {
            ShowGift();
          });
          gameController.Fade(bestLabel.gameObject, 1.0f, 0);
        } else {
          bestLabel.text = "BEST: " + playerData.best;
          bestLabel.rectTransform.localScale = Vector2.one;
          gameController.Fade(bestLabel.gameObject, 0.6f, 0.4f, 0, delegate() {
            ShowGift();
          });
        }
        bestLabel.gameObject.SetActive(true);
      } else {
        ShowGift();
      }
    });
  }

  void ShowGift() {
    // With quota 10, 8 saved stars and 5 collected, afterStars is 13 and is capped to 10; the
    // count is saved before any animation.
    quotaStars = gameController.GetStarQuotaByLevel(playerData.level);
    beforeStars = playerData.star;
    afterStars = beforeStars + starCounter.GetNum();
    if (afterStars > quotaStars) {
      afterStars = quotaStars;
    }
    playerData.star = afterStars;
    gameController.SavePlayerData();

    gift.Reset(beforeStars, quotaStars);
    gift.Show(0.3f, delegate() {
      float duration = 0.3f;
      // Six or fewer stars take 0.3 seconds each, while more share about two seconds, e.g. 10
      // stars take 0.2 seconds each.
      if (starCounter.GetNum() > 6) {
        duration = 2.0f / starCounter.GetNum();
      }
      AddStarsToGift(duration);
    });
  }

  void AddStarsToGift(float duration) {
    // Each star's arrival calls this again, so stars fly one after another until the counter is
    // zero.
    if (starCounter.GetNum() > 0) {
      starCounter.SetNum(starCounter.GetNum() - 1);
      var star = Instantiate(starController);
      star.transform.position = starCounter.transform.position;
      star.transform.localScale = new Vector2(0.4f, 0.4f);
      star.transform.SetParent(gameController.transform);
      star.Move(gift.GetRingCatFace(), 0.6f, duration, delegate() {
        gameController.PlaySE("AddStar", 0.3f);
        gift.PunchRingCatFace();
        AddStarsToGift(duration);
      });
    }
    else {
      starCounter.Hide(0.3f);
      // If the quota was already reached before this round, there is no fill and input is
      // re-enabled so the box can be opened.
      if (beforeStars < quotaStars) {
        if (afterStars > beforeStars) {
          gameController.PlaySE("RingCat", 0.3f);
          // Fill time grows with the share gained: quota 10 going from 8 to 10 takes 1.4 × 2 / 10
          // = 0.28 seconds.
          gift.UpdateNum(afterStars, 1.4f * (afterStars - beforeStars) / quotaStars, delegate() {
            gameController.StopSE("RingCat");
            // Reaching the quota opens up the box and re-enables input instead of finishing.
            if (afterStars >= quotaStars) {
              gameController.PlaySE("Hint", 0.5f);
              gift.SetBoxActive(0.4f, delegate() {
                gameController.SetEnable(true);
              });
            } else {
              Finish();
            }
          });
        } else {
          Finish();
        }
      } else {
        gameController.SetEnable(true);
      }
    }
  }

  public void OpenGift(int catId, bool isNew, TweenCallback action = null) {
    gameController.PlaySE("DrumRoll", 0.4f);
    gift.OpenBox(delegate() {
      gameController.StopSE("DrumRoll");
      gameController.PlaySE("Symbal", 0.5f);
      present.Show(catId, isNew, action);
    });
  }

  public void CloseGift() {
    gameController.SetEnable(false);
    gameController.PlaySE("Ok", 0.8f);
    present.Hide(0.3f);
    // The counter is already empty, so no stars fly and ShowGift goes straight to Finish or
    // re-enables input, depending on the saved count against the quota.
    ShowGift();
  }

  void Finish() {
    float duration = 0.6f;
    shareButton.DOKill();
    shareButton.gameObject.SetActive(true);
    shareButton.DOAnchorPosX(-40, duration).SetEase(Ease.OutBack);
    homeButton.DOKill();
    homeButton.gameObject.SetActive(true);
    homeButton.DOAnchorPosX(40, duration).SetEase(Ease.OutBack);
    playButton.Show(duration, gameController.Finish);
  }
}
