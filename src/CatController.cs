/*
 * Drives one cat sprite rig. Each public setup (game, present, window, collection) runs the shared
 * Init and then sets sorting, removes physics parts and picks which handler a press on the body
 * calls. LateUpdate rebuilds the ear, whisker, frame and shadow transforms every frame from the
 * face offset and the body transform, so tweens only need to move the body and the face. Jump,
 * MoveRandom, MoveFaceRandom and ChangeFaceRandom restart themselves when their tween completes,
 * and Freeze stops them. In a game, Check sends a press either down the correct path, which fades
 * the cat and removes it through the land controller, or to the game controller's incorrect
 * handling.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;
using DG.Tweening;

public class CatController : MonoBehaviour {

	public SpriteRenderer body;
	public GameObject shadow;
	public SpriteRenderer shadowMain;
	public GameObject whiskersL;
	public GameObject whiskersR;
	public SpriteRenderer whiskersBodyL;
	public SpriteRenderer whiskersBodyR;
	public SpriteRenderer earL;
	public SpriteRenderer earR;
	public SpriteRenderer bodyFrame;
	public SpriteRenderer bodyShadow;
	public SpriteRenderer earFrameL;
	public SpriteRenderer earFrameR;
	public CatFaceController face;
	public CatPatternController pattern;
	public SpriteRenderer bodyItem;
	public SpriteRenderer faceItem;
	public GameObject hint;
	public StarController starController;
	public ParticleSystem getStarEffect;
	public ParticleSystem runEffect;
	/// <summary>
	/// Rest positions and scales recorded by Init. LateUpdate and the scale resets measure against
	/// these, so they must be captured before any tween moves the rig.
	/// </summary>
	private Vector2 defPosWhiskersL;
	private Vector2 defPosWhiskersR;
	private Vector2 defPosEarL;
	private Vector2 defPosEarR;
	private Vector2 defScaleBody;
	private Vector2 defScaleBodyFrame;
	private Vector2 defScaleEarFrameL;
	private Vector2 defScaleEarFrameR;

	/// <summary>
	/// Filled only by Reset. InitForWindow does not call Reset, so Hint has data only if Reset is
	/// called from outside.
	/// </summary>
	private CatData catData;
	private bool isTargetCat;
	private bool isFreeze;
	private GameController gameController;
	private LandController landController;
	/// <summary>
	/// Stays null unless HasStar finds an object tagged StarCounter. Check uses that null to choose
	/// between a plain tap effect and a star flying to the counter.
	/// </summary>
	private StarCounter starCounter;
	/// <summary>
	/// Gathered with inactive children included, so hidden items and the hint also get the sorting
	/// and colour changes.
	/// </summary>
	private SpriteRenderer[] spriteRendererList;
	private TweenCallback tapAction;
	/// <summary>
	/// Pending delayed call of the whisker and ear loop. It is killed before each reschedule, in
	/// StopFace and in OnDestroy.
	/// </summary>
	private Tween twFace;
	/// <summary>
	/// Looping circle or ping-pong move, kept so that Freeze, Runaway and OnDestroy can kill it.
	/// </summary>
	private Tweener twMove;
	private Sequence gradSeq;

	private void Init (GameController gController) {
		gameController = gController;

		hint.SetActive(false);

		defPosWhiskersL = whiskersL.transform.localPosition;
		defPosWhiskersR = whiskersR.transform.localPosition;
		defPosEarL = earL.transform.localPosition;
		defPosEarR = earR.transform.localPosition;
		defScaleBody = body.transform.localScale;
		defScaleBodyFrame = bodyFrame.transform.localScale;
		defScaleEarFrameL = earFrameL.transform.localScale;
		defScaleEarFrameR = earFrameR.transform.localScale;
		// The true argument includes inactive children. Item renderers that Reset later switches
		// on are therefore part of the list from the start.
		spriteRendererList = transform.GetComponentsInChildren<SpriteRenderer>(true);
	}

	// For Game
	public void InitForGame (GameController gController, LandController lController, int catId, bool isTarget) {
		Init(gController);

		landController = lController;
		isTargetCat = isTarget;
		// Reset reads gameController, so Init must run before it.
		Reset(catId);
		body.GetComponent<PressGesture>().Pressed += Check;

		// Change Face & Whiskers & Ears
		ChangeFaceRandom();
	}

	// For Present
	public void InitForPresent (GameController gController, int catId, string sortingLayerName, int sortingOrderPlus) {
		Init(gController);
		Reset(catId);
		SetSortingLayer(sortingLayerName, sortingOrderPlus);

		// Present cats lose force, rigidbody and collider, so they cannot be pushed or hit and
		// only play the Grad sway loop.
		Destroy(GetComponent<ConstantForce2D>());
		Destroy(GetComponent<Rigidbody2D>());
		Destroy(body.GetComponent<CircleCollider2D>());

		Grad();
	}

	// For Window
	public void InitForWindow (GameController gController, string sortingLayerName, int sortingOrderPlus) {
		Init(gController);
		SetSortingLayer(sortingLayerName, sortingOrderPlus);
		// The collider becomes a trigger, so this cat no longer pushes other physics bodies.
		SetTrigger(true);
		body.GetComponent<PressGesture>().Pressed += Hint;
		Destroy(GetComponent<ConstantForce2D>());
		Destroy(GetComponent<Rigidbody2D>());

		HideShadow();
	}

	// For Collection
	public void InitForCollection (GameController gController, int catId, string sortingLayerName, int sortingOrderPlus) {
		Init(gController);
		Reset(catId);
		SetSortingLayer(sortingLayerName, sortingOrderPlus);
		SetTrigger(true);
		body.GetComponent<PressGesture>().Pressed += Meow;

		Destroy(GetComponent<ConstantForce2D>());
		Destroy(GetComponent<Rigidbody2D>());
	}

	/// <summary>
	/// Adds an offset instead of setting a value, so the relative order of the parts is kept. For
	/// example, an offset of 10 turns parts at 1 and 3 into 11 and 13. Calling it twice adds the
	/// offset twice.
	/// </summary>
	private void SetSortingLayer (string sortingLayerName, int sortingOrderPlus) {
		foreach (SpriteRenderer spriteRenderer in spriteRendererList) {
			spriteRenderer.sortingLayerName = sortingLayerName;
			spriteRenderer.sortingOrder = spriteRenderer.sortingOrder + sortingOrderPlus;
		}
	}

	public void SetTrigger (bool flg) {
		body.GetComponent<CircleCollider2D>().isTrigger = flg;
	}

	/// <summary>
	/// Looks the counter up by tag at call time. If no such object exists, starCounter keeps its
	/// earlier value.
	/// </summary>
	public void HasStar () {
		GameObject starCounterObject = GameObject.FindWithTag("StarCounter");
		if (starCounterObject != null) {
			starCounter = starCounterObject.GetComponent<StarCounter>();
		}
	}

	public void HideShadow () {
		shadow.SetActive(false);
	}

	/// <summary>
	/// Loads the data for catId, then colours and dresses the rig. The shadow is the body colour at
	/// 40% brightness with the shadow's own alpha kept. For example, #FF8040 gives (1, 0.5, 0.25),
	/// and the shadow gets (0.4, 0.2, 0.1).
	/// </summary>
	public void Reset (int catId) {
		catData = gameController.GetCatData(catId);
		pattern.Init(catData);
		face.Init(catData);

		Color color;
		if (ColorUtility.TryParseHtmlString("#" + catData.color, out color)) {
			body.color = color;
		}
		color *= 0.4f;
		color.a = 1.0f;
		bodyShadow.color = new Color(color.r, color.g, color.b, bodyShadow.color.a);

		if (ColorUtility.TryParseHtmlString("#" + catData.earLColor, out color)) {
			earL.color = color;
		}
		if (ColorUtility.TryParseHtmlString("#" + catData.earRColor, out color)) {
			earR.color = color;
		}

		// Item ids above zero show the item. Positions are stored in hundredths, so a bodyItemX of
		// 25 becomes a local x of 0.25.
		if (catData.bodyItemId > 0) {
			bodyItem.sprite = Resources.Load("Items/" + catData.bodyItemId, typeof(Sprite)) as Sprite;
			bodyItem.transform.localPosition = new Vector2(catData.bodyItemX / 100.0f, catData.bodyItemY / 100.0f);
			bodyItem.gameObject.SetActive(true);
		}else{
			bodyItem.gameObject.SetActive(false);
		}

		if (catData.faceItemId > 0) {
			faceItem.sprite = Resources.Load("Items/" + catData.faceItemId, typeof(Sprite)) as Sprite;
			faceItem.transform.localPosition = new Vector2(catData.faceItemX / 100.0f, catData.faceItemY / 100.0f);
			faceItem.gameObject.SetActive(true);
		}else{
			faceItem.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Runs after Update each frame and overrides the frame, whisker, ear and shadow transforms
	/// from the current body and face. Any tween on those parts' own position or rotation is
	/// overwritten here. Frame scale: the margin above 1 is divided by the body scale. For example,
	/// a default of 1.1 with the body at 0.7 gives 1 + 0.1/0.7 ≈ 1.143, and times 0.7 that is 0.8,
	/// the body size plus the same 0.1 margin.
	/// </summary>
	void LateUpdate () {
		// Frame Scale
		bodyFrame.transform.localScale = new Vector2(1.0f + (defScaleBodyFrame.x - 1.0f) / body.transform.localScale.x, 1.0f + (defScaleBodyFrame.y - 1.0f) / body.transform.localScale.y);
		earFrameL.transform.localScale = new Vector2(1.0f + (defScaleEarFrameL.x - 1.0f) / body.transform.localScale.x, 1.0f + (defScaleEarFrameL.y - 1.0f) / body.transform.localScale.y);
		earFrameR.transform.localScale = new Vector2(1.0f + (defScaleEarFrameR.x - 1.0f) / body.transform.localScale.x, 1.0f + (defScaleEarFrameR.y - 1.0f) / body.transform.localScale.y);

		// Whiskers
		whiskersL.transform.localScale = new Vector2(1.0f + face.transform.localPosition.x * 2.0f, 1.0f);
		// Whiskers stretch on the side the face moves toward and shrink on the other. A face x of
		// 0.05 gives scales of 1.1 left and 0.9 right. A face y of 0.1 tilts them by +3 and −3
		// degrees.
		whiskersL.transform.localPosition = new Vector2(defPosWhiskersL.x + face.transform.localPosition.x / 2.0f, face.transform.localPosition.y / 2.0f);
		whiskersL.transform.localRotation = Quaternion.Euler(0, 0, face.transform.localPosition.y * 30.0f);
		whiskersR.transform.localScale = new Vector2(1.0f - face.transform.localPosition.x * 2.0f, 1.0f);
		whiskersR.transform.localPosition = new Vector2(defPosWhiskersR.x + face.transform.localPosition.x / 2.0f, face.transform.localPosition.y / 2.0f);
		whiskersR.transform.localRotation = Quaternion.Euler(0, 0, face.transform.localPosition.y * -30.0f);

		// Ear
		earL.transform.localPosition = new Vector2(defPosEarL.x - face.transform.localPosition.x, defPosEarL.y - face.transform.localPosition.y);
		// Ears shift opposite to the face and keep a ±30 degree base tilt. A face x of 0.1 turns
		// the left ear to 39 degrees and the right to −21.
		earL.transform.localRotation = Quaternion.Euler(0, 0, face.transform.localPosition.x * 90.0f + 30.0f);
		earR.transform.localPosition = new Vector2(defPosEarR.x - face.transform.localPosition.x, defPosEarR.y - face.transform.localPosition.y);
		earR.transform.localRotation = Quaternion.Euler(0, 0, face.transform.localPosition.x * 90.0f - 30.0f);

		// Shadow
		shadowMain.transform.localPosition = new Vector2(body.transform.localPosition.x, shadowMain.transform.localPosition.y);
		// The shadow shrinks and fades as the body rises. At y = 0 the scale is 1 and alpha is
		// 0.2. At y = 1 the scale is 0.75 and alpha is 0.1, both further scaled by body size and
		// body alpha.
		float shadowScale = 0.5f + 0.5f / (body.transform.localPosition.y + 1.0f);
		shadowScale *= body.transform.localScale.x;
		shadow.transform.localScale = new Vector2(shadowScale, shadowScale);
		shadowMain.color = new Color(0.0f, 0.0f, 0.0f, 0.2f * body.color.a / (body.transform.localPosition.y + 1.0f));

		if (hint.activeSelf) {
			hint.transform.localPosition = body.transform.localPosition;
		}

		// Only game cats have a land controller. The land rank goes into the hundreds and each
		// part keeps its own order in the last two digits. Part 3 at rank 5 becomes 503. This
		// holds only while part orders stay below 100.
		if (landController != null) {
			int sortingOrder = landController.GetCatSortingOrder(this);
			foreach (SpriteRenderer spriteRenderer in spriteRendererList) {
				spriteRenderer.sortingOrder = spriteRenderer.sortingOrder % 100 + sortingOrder * 100;
			}
		}
    }

    /// <summary>
    /// Jumps in place forever. Each landing plays a squash and calls Jump again without ratio, so
    /// only the first jump starts part-way through. The !this check stops the chain once the object
    /// is destroyed, and IsFreeze stops it after Freeze.
    /// </summary>
    public void Jump (float min = 0.3f, float max = 1.0f, bool rotate = true, float ratio = 0.0f) {
		if (!this) {
			return;
		}

		if (IsFreeze()) {
			return;
		}

		// Power is between 0.3 and 1.0, so duration is 0.43 to 0.5 s. A power of 0.5 gives 0.45 s.
		float power = UnityEngine.Random.Range(min, max);
		float duration = 0.4f + power * 0.1f;

		body.transform.DOKill();

      if (rotate) {
			body.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// This is the int overload of Random.Range, so the factor runs from −10 to 9.
			body.transform.DOPunchRotation(new Vector3(0, 0, power * UnityEngine.Random.Range(-10, 10)), duration, 10, 1.0f).OnComplete(() => {
            body.transform.localRotation = Quaternion.Euler(Vector3.zero);
         });
		}

		Sequence sequence = body.transform.DOLocalJump(Vector3.zero, power, 1, duration).SetEase(Ease.Linear).OnComplete(() => {
			body.transform.localScale = defScaleBody;
			// Vibrato scales with speed: a 0.45 s jump gives CeilToInt(22.2) = 23.
			body.transform.DOPunchScale(new Vector2(0.05f, -0.1f), duration * 0.4f, Mathf.CeilToInt(10.0f / duration), 1.0f).OnComplete(() => {
				body.transform.localScale = defScaleBody;
			});

			// Repeat
			Jump(min, max, rotate);
		});
		// Skips into the first jump. A ratio of 0.5 starts it halfway, which spreads several cats
		// out of step.
		sequence.Goto(ratio * duration, true);
    }

	/// <summary>
	/// Loops with no end. Only a DOKill on the body, as in Jump, Grad, Success or Freeze, stops it.
	/// </summary>
	public void Wave (float power, float duration = 0.6f) {
		body.transform.DOKill();
		body.transform.DOLocalJump(Vector2.zero, power, 1, duration).SetEase(Ease.InOutQuad).SetLoops(-1);
	}

	/// <summary>
	/// DOKill on the root transform also cancels a running ping-pong twMove, since that tween
	/// targets the same transform. A circle move has no target and keeps running.
	/// </summary>
	public void Move (Vector2 pos, float duration, float delay = 0.0f, TweenCallback action = null) {
		transform.DOKill();
		transform.DOLocalMove(pos, duration).SetEase(Ease.Linear).SetDelay(delay).OnComplete(action);
	}

	/// <summary>
	/// Needs the ConstantForce2D that the present, window and collection setups destroy. It picks a
	/// random push inside the unit square, tilts the face a tenth of that way, and chains itself
	/// when the face tween ends.
	/// </summary>
	public void MoveRandom () {
		if (!this) {
			return;
		}

		if (IsFreeze()) {
			return;
		}

		ConstantForce2D force = GetComponent<ConstantForce2D>();
		force.relativeForce = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
		face.transform.DOKill();
		face.transform.DOLocalMove(force.relativeForce * 0.1f, UnityEngine.Random.Range(0.3f, 1.0f)).OnComplete(MoveRandom);
	}

	/// <summary>
	/// Tweens a captured float from 0 to 1, or from 1 to 0 when counter-clockwise. Every update
	/// turns that float into a point on the circle.
	/// </summary>
	public void MoveRound (float radius, bool clockwise, float ratio, float duration = 10.0f) {
		float start = 0.0f;
		float end = 1.0f;
		if (!clockwise) {
			start = 1.0f;
			end = 0.0f;
		}
		twMove = DOTween.To(() => start, n => start = n, end, duration).SetEase(Ease.Linear).OnUpdate(() => { SetRoundPosition (radius, start); }).SetLoops(-1);
		twMove.Goto(duration * ratio, true);
	}

	/// <summary>
	/// Each leg takes duration/2, so a full round trip takes duration. A ratio of 0.5 seeks 1.5 s
	/// into a 3 s trip, the end of the first leg, which is at pos.
	/// </summary>
	public void MovePingPong (Vector2 pos, float ratio = 0.0f, float duration = 3.0f) {
		twMove = transform.DOLocalMove(pos, duration / 2.0f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
		twMove.Goto(duration * ratio, true);
	}

	public void SetRoundPosition (float radius, float ratio){
		// A ratio of 0 is the top (0, r) and 0.25 is the right (r, 0), so a rising ratio moves
		// clockwise.
		float phase = Mathf.PI * 2 * ratio;
		transform.localPosition = new Vector2(Mathf.Sin(phase), Mathf.Cos(phase)) * radius;
	}

	public void MoveFaceRandom () {
		if (!this) {
			return;
		}

		if (IsFreeze()) {
			return;
		}

		face.transform.DOKill();
		// The face drifts to a random point in [0, 0.1] on both axes after a delay of up to 2 s,
		// then picks the next point.
		face.transform.DOLocalMove(new Vector2(UnityEngine.Random.Range(0.0f, 0.1f), UnityEngine.Random.Range(0.0f, 0.1f)), UnityEngine.Random.Range(0.3f, 1.0f)).SetDelay(UnityEngine.Random.Range(0.0f, 2.0f)).OnComplete(MoveFaceRandom);
	}

	public void StopFace () {
		face.transform.DOKill();
		if (twFace != null) twFace.Kill();
	}

	/// <summary>
	/// While frozen, the brow stays as it is, but whiskers and ears keep twitching.
	/// </summary>
	public void ChangeFaceRandom () {
		if (!this) {
			return;
		}

		if (!IsFreeze()) {
			face.SetBrowRandom();
		}

		SetWhiskersAndEarsRandom(ChangeFaceRandom);
	}

	/// <summary>
	/// Same loop as ChangeFaceRandom without the brow change. Grad uses it.
	/// </summary>
	private void ChangeWhiskersAndEarsRandom () {
		if (!this) {
			return;
		}

		SetWhiskersAndEarsRandom(ChangeWhiskersAndEarsRandom);
	}

	private void SetWhiskersAndEarsRandom (TweenCallback action = null){
		RotateWhiskersRandom();
		ScaleEarsRandom();
		if (twFace != null) twFace.Kill();
		// The next twitch comes after 0.3 to 3 s.
		twFace = DOVirtual.DelayedCall(UnityEngine.Random.Range(0.3f, 3.0f), action).OnComplete(action);
	}

	private void RotateWhiskersRandom () {
		float angle = UnityEngine.Random.Range(-30.0f, 30.0f);

		whiskersBodyL.transform.DOKill();
		whiskersBodyL.transform.DOPunchRotation(new Vector3(0, 0, angle), 0.3f, 3, 1.0f);

		whiskersBodyR.transform.DOKill();
		whiskersBodyR.transform.DOPunchRotation(new Vector3(0, 0, angle * -1.0f), 0.3f, 3, 1.0f);
	}

	/// <summary>
	/// A negative Y punch squashes both ears briefly by 10 to 50%. The scale is reset to one first
	/// so punches do not stack.
	/// </summary>
	private void ScaleEarsRandom () {
		float scale = UnityEngine.Random.Range(-0.5f, -0.1f);

		earL.transform.DOKill();
		earL.transform.localScale = Vector3.one;
		earL.transform.DOPunchScale(new Vector3(0.0f, scale, 0.0f), 0.2f, 1, 1.0f);

		earR.transform.DOKill();
		earR.transform.localScale = Vector3.one;
		earR.transform.DOPunchScale(new Vector3(0.0f, scale, 0.0f), 0.2f, 1, 1.0f);
	}

	private void Hint (object sender, System.EventArgs e) {
		gameController.Hint(catData.id);
	}

	private void Meow (object sender, System.EventArgs e) {
		// Pitch rises with the cat id: id 4 plays at 0.5 + 0.2 = 0.7.
		gameController.PlaySE("Hint", 0.5f, 0.5f + catData.id * 0.05f);
		gameController.Meow();

		gameController.ShowTapEffect(transform.position, transform.localScale.x * 2.0f);

		body.transform.DOKill();
		body.transform.localScale = Vector2.one;
		body.transform.DOPunchScale(new Vector2(-0.2f, -0.2f), 0.6f, 10, 1.0f);
	}

	/// <summary>
	/// Disables the gesture first, so a second press on the same cat is never judged. Only
	/// InitForGame connects this handler, and InitForGame also sets landController.
	/// </summary>
	private void Check (object sender, System.EventArgs e) {
		body.GetComponent<PressGesture>().enabled = false;

		if (isTargetCat) {
			Freeze();

			gameController.PlaySE("Correct");

			float targetDuration = 0.3f;
			// The shrink takes 0.4 s and the fade 0.3 s, so the cat is invisible before Remove
			// runs.
			body.transform.DOScale(defScaleBody * 0.7f, targetDuration + 0.1f).OnComplete(Remove);
			foreach (SpriteRenderer spriteRenderer in spriteRendererList) {
				// Sets colours back to opaque white before fading, which clears any earlier tint.
				spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				gameController.Fade(spriteRenderer.gameObject, 0.0f, targetDuration);
			}

			if (starCounter != null) {
				gameController.PlaySE("GetStar", 0.4f);
				ParticleSystem particle = Instantiate(getStarEffect);
				particle.transform.position = body.transform.position;
				// Effects are reparented under the game controller so they outlive this cat's
				// removal.
				particle.transform.SetParent(gameController.transform, true);

				StarController star = Instantiate(starController);
				star.transform.position = particle.transform.position;
				star.transform.SetParent(gameController.transform, true);
				star.Move(starCounter.gameObject, 0.4f, UnityEngine.Random.Range(0.6f, 1.0f), starCounter.Add);
			}else{
				gameController.ShowTapEffect(body.transform.position, 1.5f);
			}

			landController.Correct(this);
		}else{
			gameController.Incorrect(this);
		}
	}

	public void Incorrect () {
		gameController.PlaySE("Incorrect", 1.0f, 1.0f, 0);
		Freeze();

		// The tint is added to each renderer's colour, with zero alpha so opacity is unchanged.
		// The normal tint raises red and lowers blue. Lands with a SpaceController use a milder
		// shift.
		Color incorrectColor = new Color(0.9f, 0.0f, -0.1f, 0.0f);
		if (landController != null && landController.GetComponent<SpaceController>()) {
			incorrectColor = new Color(0.3f, -0.3f, -0.4f, 0.0f);
		}
		foreach (SpriteRenderer spriteRenderer in spriteRendererList) {
			spriteRenderer.color += incorrectColor;
		}

		Shock();
	}

	/// <summary>
	/// Stops jump and face motion, resets the face, starts the whisker and ear loop, and sways the
	/// body in an endless loop.
	/// </summary>
	public void Grad () {
		body.transform.DOKill();
		body.transform.localScale = defScaleBody;
		face.transform.DOKill();
		face.Normal();
		ChangeWhiskersAndEarsRandom();

		float distance = 0.2f;
		float angle = 15.0f;
		float time = 0.4f;
		Ease ease = Ease.InOutQuad;
		body.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
		// The body sways side to side from -distance to distance, -0.2 to 0.2.
		body.transform.localPosition = new Vector2(distance * -1.0f, 0.0f);
		if (gradSeq != null) gradSeq.Kill();
		gradSeq = DOTween.Sequence ();
		// Each Join runs alongside the step appended just before it, so rotation and side movement
		// happen together.
		gradSeq.Append(body.transform.DOLocalRotate(new Vector3(0, 0, angle * -1.0f), time).SetEase(ease));
		gradSeq.Join(body.transform.DOLocalMoveX(distance, time).SetEase(ease));
		gradSeq.Append(body.transform.DOLocalRotate(new Vector3(0, 0, angle), time).SetEase(ease));
		gradSeq.Join(body.transform.DOLocalMoveX(distance * -1.0f, time).SetEase(ease));
		gradSeq.SetLoops(-1);
	}

	/// <summary>
	/// Clears body and face tweens, shows a smile and plays one 1.5 s rotation wobble.
	/// </summary>
	public void Success () {
		body.transform.DOKill();
		body.transform.localScale = defScaleBody;
		face.transform.DOKill();
		face.Smile();
		body.transform.localRotation = Quaternion.Euler(Vector3.zero);
		body.transform.DOPunchRotation(new Vector3(0, 0, 30), 1.5f, 10, 1.0f);
	}

	/// <summary>
	/// Once set, nothing in this class clears the frozen state. The jump, face and random move
	/// loops check it and stop, and the circle and ping-pong moves are killed here.
	/// </summary>
	public void Freeze () {
		isFreeze = true;
		body.transform.DOKill();
		body.transform.localScale = defScaleBody;
		body.transform.localRotation = Quaternion.Euler(Vector3.zero);
		face.transform.DOKill();

		if (gradSeq != null) gradSeq.Kill();
		if (twMove != null) twMove.Kill();

		// Other setups destroy the rigidbody and force, so both are null-checked. A kinematic body
		// with zero velocity stops sliding.
		Rigidbody2D rBody = GetComponent<Rigidbody2D>();
		if (rBody != null) {
			rBody.isKinematic = true;
			rBody.velocity = Vector2.zero;
		}
		ConstantForce2D force = GetComponent<ConstantForce2D>();
		if (force != null) {
			force.relativeForce = Vector2.zero;
		}
	}

	/// <summary>
	/// The face snaps back to centre while the body shakes for 0.4 s with fading strength. The body
	/// then bounces back to y = 0, and action runs last.
	/// </summary>
	private void Shock (TweenCallback action = null) {
		face.transform.DOKill();
		face.transform.DOLocalMove(Vector3.zero, 0.1f);
		face.Shock();
		body.transform.DOShakePosition(0.4f, 0.3f, 24, 90, false, true).OnComplete(() => {
			body.transform.DOLocalMoveY(0, 0.2f).SetEase(Ease.OutBounce).OnComplete(action);
		});
	}

	/// <summary>
	/// After the shock, the cat runs 10 units toward the side of the parent it is already on and 1
	/// unit up or down. Remove runs when the run ends.
	/// </summary>
	public void Runaway () {
		Freeze();
		if (twMove != null) twMove.Kill();
		Shock(() => {
			float x = transform.localPosition.x > 0 ? 10 : -10;
			float y = transform.localPosition.y > 0 ? 1 : -1;
			body.transform.DOLocalJump(Vector2.zero, 0.3f, 10, 2.0f);
			transform.DOLocalMove(new Vector2(x, y), 2.0f).SetRelative().OnUpdate(() => {
				// A dust effect every third frame, left in the parent so it stays behind as the
				// cat moves off.
				if (Time.frameCount % 3 == 0) {
					ParticleSystem particle = Instantiate(runEffect);
					particle.transform.position = transform.position;
					particle.transform.SetParent(transform.parent, true);
				}
			}).OnComplete(Remove);
		});		
	}

	/// <summary>
	/// Alpha is set to 1 at once before the hint becomes active. A 1 s pulse follows, then a 0.3 s
	/// fade, then the hint hides and action runs.
	/// </summary>
	public void ShowHint (TweenCallback action = null) {
		gameController.PlaySE("Hint", 0.5f, 1.0f, 0);
		gameController.Fade(hint, 1.0f, 0.0f);
		hint.SetActive(true);
		hint.transform.DOKill();
		hint.transform.DOPunchScale(new Vector2(0.5f, 0.5f), 1.0f, 5, 0.0f).SetEase(Ease.Linear).OnComplete(() => {
			gameController.Fade(hint, 0.0f, 0.3f, 0.0f, () => {
				hint.SetActive(false);
				if (action != null) action();
			});
		});
	}

	public CatData GetData () {
		return catData;
	}

	public bool IsTarget () {
		return isTargetCat;
	}

	public bool IsFreeze () {
		return isFreeze;
	}

	/// <summary>
	/// Without a land controller, nothing is removed or destroyed here.
	/// </summary>
	private void Remove () {
		if (landController != null) {
			landController.RemoveCat(this);
		}
	}

	/// <summary>
	/// Kills stored tweens and every tween aimed at the rig's transforms. This keeps chained
	/// callbacks such as Jump or MoveRandom from running after destruction.
	/// </summary>
	private void OnDestroy () {
		if (twFace != null) twFace.Kill();
		if (twMove != null) twMove.Kill();
		if (gradSeq != null) gradSeq.Kill();
		face.transform.DOKill();
		whiskersBodyL.transform.DOKill();
		whiskersBodyR.transform.DOKill();
		earL.transform.DOKill();
		earR.transform.DOKill();
		body.transform.DOKill();
		hint.transform.DOKill();
		transform.DOKill();
	}
}
