/*
 * Shows a reward popup for a cat. Show flashes the backdrop and burst white and eases them back to
 * their stored colors, starts the burst spinning, spawns a CatController copy that scales up from
 * zero, and shows the point label for new cats. Hide fades everything out, stops the twinkle
 * particles and destroys the spawned cat. Init must run first, because it records the default
 * colors that Show fades back to.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PresentController : MonoBehaviour {

	public Canvas canvas;
	public CatController catController;
	public Image burst;
	public GameObject labels;
	public Text pointLabel;
	public ParticleSystem twinkleEffect;

	private Color defColor;
	private Color defBurstColor;
	private GameController gameController;
	private TweenCallback callback;
	/// <summary>
	/// Spawned in Show and destroyed when the scale-down in Hide finishes. It is null when no cat
	/// is on screen.
	/// </summary>
	private CatController cat;

	public void Init(GameController gController){
		gameController = gController;
		defColor = GetComponent<Image>().color;
		defBurstColor = burst.color;
		Hide(0);
	}

	public void Show(int catId, bool isNew, TweenCallback action=null){
		float duration = 0.6f;
		var baseImg = GetComponent<Image>();
		var white = new Color(1, 1, 1, 1);
		burst.color = white;
		baseImg.color = white;
		burst.rectTransform.DOKill();
		// Rotates -360 degrees every 20 s and loops forever. The DOKill before it keeps repeated
		// Shows from stacking rotations.
		burst.rectTransform.DOLocalRotate(new Vector3(0, 0, -360), 20, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
		ChangeColor(baseImg, defColor, duration);
		ChangeColor(burst, defBurstColor, duration);
		cat = Instantiate<CatController>(catController);
		// The cat is drawn at a sorting order 100 above the canvas, so it appears over the popup.
		cat.InitForPresent(gameController, catId, canvas.sortingLayerName, canvas.sortingOrder + 100);
		cat.transform.localScale = Vector2.zero;
		// The caller's action runs when the cat finishes growing, after 0.6 s.
		cat.transform.DOScale(Vector2.one, duration).SetEase(Ease.OutBack).OnComplete(action);
		if(isNew){
			pointLabel.text = cat.GetData().point.ToString();
			labels.SetActive(true);
			// The labels grow over half the duration, 0.3 s.
			labels.transform.DOScale(Vector2.one, duration / 2).SetEase(Ease.InBack);
		}
		twinkleEffect.transform.position = cat.transform.position;
		twinkleEffect.Play();
		gameObject.SetActive(true);
	}
	public void Hide(float duration, TweenCallback action=null){
		twinkleEffect.Stop();
		gameController.Fade(gameObject, 0, duration);
		gameController.Fade(burst.gameObject, 0, duration);
		labels.transform.DOScale(Vector2.zero, duration).OnComplete(() => {
			labels.SetActive(false);
			gameObject.SetActive(false);
			burst.DOKill();
			if(action != null){
				action();
			}
		});
		// Guards the Hide(0) call from Init, when no cat has been spawned yet.
		if(cat != null){
			cat.transform.DOScale(Vector2.zero, duration).OnComplete(() => {
				Destroy(cat.gameObject);
				cat = null;
			});
		}
	}
	private void ChangeColor(Image image, Color color, float duration, TweenCallback action=null){
		// Getter and setter tween, so the color eases from its current value (white after Show) to
		// the target.
		DOTween.To(() => image.color, (n) => {
			image.color = n;
		} , color, duration).SetEase(Ease.InQuad).OnComplete(action);
	}

}
