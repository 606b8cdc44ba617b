/*
 * Controls a window holding a cat: Show slides it to y 3.5 and Hide to y 7, then deactivates it.
 * The window's cover closes over it to show a round number, a rocket or a higo icon, and opens
 * again to reveal the cat. Init must run before the other methods, since they play sounds and
 * fades through the stored GameController. Success plays applause, a spark effect and a growing,
 * turning sunburst. Higo wraps Success with a smiling face.
 */
using UnityEngine;
using DG.Tweening;

public class WindowController : MonoBehaviour {
	public const int WindowTypeRound				= 0;
	public const int WindowTypeRocket				= 1;
	public const int WindowTypeHigo					= 2;

	public CatController catController;
	public GameObject cover;
	public TextMesh label;
	public GameObject sunBurst;
	public GameObject rocket;
	public GameObject higo;

	public ParticleSystem sparkEffect;

	private GameController gameController;

	public void Init(GameController gController) {
		this.gameController = gController;

		// The cat is drawn in this window's sorting layer, passed with order 100.
		catController.InitForWindow(gameController, gameObject.GetComponent<SpriteRenderer>().sortingLayerName, 100);

		label.text = string.Empty;

		Hide(0);
	}

	public void Reset(int catId, float y = -0.1f, float scale = 0.8f) {
		catController.Reset(catId);
		catController.transform.localPosition = new Vector2(0.0f, y);
		catController.transform.localScale = new Vector2(scale, scale);
	}

	public void Show(float duration = 0.3f, TweenCallback action = null) {
		gameObject.SetActive(true);

		transform.DOKill(false);
		transform.DOLocalMoveY(3.5f, duration).SetEase(Ease.OutBack).OnComplete(action);
	}

	public void Hide(float duration = 0.3f, TweenCallback action = null) {
		transform.DOKill(false);
		transform.DOLocalMoveY(7, duration).OnComplete(() => {
			gameObject.SetActive(false);
			if(action != null) action();
		});
	}

	public void Open(float duration = 0.3f, TweenCallback action = null) {
		this.gameController.StopSE("Warp");
		this.gameController.PlaySE("Open", 0.6f);

		gameController.Fade(label.gameObject, 0, duration, 0, () => {
			label.gameObject.SetActive(false);

			rocket.SetActive(false);
			higo.SetActive(false);
		});

		cover.transform.DOKill(false);
		cover.transform.DOLocalMoveY(3.5f, duration).SetEase(Ease.InQuad).OnComplete(action);
	}

	public void Close(int round, int type, float duration = 0.3f, TweenCallback action = null) {
		// Types 0, 1 and 2 show just the label, the rocket or the higo; any other type shows none
		// of them, though the label text is still set.
		label.gameObject.SetActive(type == WindowTypeRound);

		rocket.SetActive(type == WindowTypeRocket);
		higo.SetActive(type == WindowTypeHigo);

		label.text = round.ToString();
		gameController.Fade(label.gameObject, 1, duration);
	
		cover.transform.DOKill(false);
		cover.transform.DOLocalMoveY(0, duration).SetEase(Ease.OutQuad).OnComplete(action);
	}

	public void Higo(TweenCallback action = null) {
		this.gameController.PlaySE("Higo");

		catController.face.Smile();
		Success(() => {
			catController.face.Normal();
			if(action != null) action();
		});
	}

	public void Success(TweenCallback action = null) {
		this.gameController.PlaySE("Applause");

		ParticleSystem spark = Instantiate(sparkEffect);
		spark.transform.position = this.transform.position;
		// Because world position is kept, the spark stays where the window is but belongs to the
		// game controller.
		spark.transform.SetParent(gameController.transform, true);

		catController.Success();

		sunBurst.transform.DOKill(false);
		sunBurst.transform.localScale = Vector2.zero;
		sunBurst.transform.localRotation = Quaternion.Euler(Vector3.zero);

		sunBurst.SetActive(true);

		// The action runs when this 1 second turn ends, before the sunburst is finished: it grows
		// for 0.3 s, waits 0.7 s and shrinks for 0.2 s, vanishing at 1.2 s.
		sunBurst.transform.DOLocalRotate(new Vector3(0, 0, -77), 1, RotateMode.LocalAxisAdd).OnComplete(() => {
			if(action != null) action();
		});
		sunBurst.transform.DOScale(new Vector2(6, 6), 0.3f).OnComplete(() => {
			sunBurst.transform.DOScale(Vector2.zero, 0.2f).SetDelay(0.7f).SetEase(Ease.InQuad).OnComplete(() => {
				sunBurst.SetActive(false);
			});
		});
	}
}
