using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// The start and the hub of the game scene: it loads the data, inits every controller, runs the
/// rounds and hands the screens over to each other.
/// </summary>
public class GameController : MonoBehaviour {

	private const string PlayerDataKey = "PlayerData";
	private const float TimerSec = 10.0f;
	private const float HurrySec = 3.0f;
	private const int MaxCatNum = 24;

	public HomeController home;
	public OptionController option;
	public CreditsController credits;
	public CollectionController collection;
	public ResultController result;
	public WindowController window;
	public LandController land;
	public LandController space;
	public TimerController timer;
	public EnergyController energy;
	public StarCounter starCounter;
	public RocketController rocket;
	public ChildLockController childLock;
	public Purchaser purchaser;
	public EventSystem eventSystem;
	public Canvas canvas;
	public ParticleSystem tapEffect;
	public List<Sprite> foregroundList;
	public List<Sprite> backgroundList;

	private PlayerData playerData;
	private List<CatData> catDataList;
	private List<LocalizeData> localizeDataList;
	private Dictionary<string, AudioSource> seList = new Dictionary<string, AudioSource>();
	private AudioSource bgm;
	private Tween bgmFade;
	private LandController currentLand;
	private int score;
	private int round;
	private bool isPlaying;

	void Start () {
		string saved = PlayerPrefs.GetString(PlayerDataKey, string.Empty);
		if (saved == string.Empty) {
			playerData = new PlayerData();
		} else {
			playerData = JsonUtility.FromJson<PlayerData>(Crypt.Decrypt(saved));
		}
		catDataList = JsonUtility.FromJson<CatDataList>(LoadText("CatData")).list;
		localizeDataList = JsonUtility.FromJson<LocalizeDataList>(LoadText("Localize")).list;
		bgm = gameObject.AddComponent<AudioSource>();

		currentLand = land;
		home.Init(this);
		option.Init(this);
		credits.Init(this);
		collection.Init(this, catDataList, canvas);
		result.Init(this);
		window.Init(this);
		land.Init(this);
		land.Hide(0);
		space.Init(this);
		space.Hide(0);
		timer.Init(TimeUp);
		energy.Init();
		starCounter.Hide(0);
		purchaser.Init(this);

		ResetBGMMute();
		ShowHome();
	}

	private string LoadText (string path) {
		return (Resources.Load(path, typeof(TextAsset)) as TextAsset).text;
	}

	public CatData GetCatData (int id) {
		foreach (CatData data in catDataList) {
			if (data.id == id) return data;
		}
		return null;
	}

	public PlayerData GetPlayerData () {
		return playerData;
	}

	public void SavePlayerData () {
		PlayerPrefs.SetString(PlayerDataKey, Crypt.Encrypt(JsonUtility.ToJson(playerData)));
	}

	/// <summary>
	/// The text in the system language, English where that text is empty.
	/// </summary>
	public string GetLocalizeText (string key) {
		foreach (LocalizeData data in localizeDataList) {
			if (data.key != key) continue;
			FieldInfo field = typeof(LocalizeData).GetField(Application.systemLanguage.ToString());
			string text = field != null ? (string)field.GetValue(data) : string.Empty;
			return string.IsNullOrEmpty(text) ? data.English : text;
		}
		return string.Empty;
	}

	// Sound

	/// <summary>
	/// One AudioSource per sound name; priority 0 is the most important. Silent while se is off.
	/// </summary>
	public void PlaySE (string name, float volume = 1.0f, float pitch = 1.0f, int priority = 128) {
		if (!playerData.se) return;
		AudioSource source;
		if (!seList.TryGetValue(name, out source)) {
			source = gameObject.AddComponent<AudioSource>();
			source.clip = Resources.Load("Sounds/" + name, typeof(AudioClip)) as AudioClip;
			seList.Add(name, source);
		}
		source.volume = volume;
		source.pitch = pitch;
		source.priority = priority;
		source.Play();
	}

	public void StopSE (string name) {
		AudioSource source;
		if (seList.TryGetValue(name, out source)) source.Stop();
	}

	public void PlayBGM (string name, float volume, bool loop = false) {
		if (bgmFade != null) bgmFade.Kill();
		bgm.clip = Resources.Load("Sounds/" + name, typeof(AudioClip)) as AudioClip;
		bgm.volume = volume;
		bgm.loop = loop;
		ResetBGMMute();
		bgm.Play();
	}

	public void StopBGM (float duration) {
		if (bgmFade != null) bgmFade.Kill();
		bgmFade = DOTween.To(() => bgm.volume, (v) => bgm.volume = v, 0, duration).OnComplete(bgm.Stop);
	}

	public void ResetBGMMute () {
		bgm.mute = !playerData.bgm;
	}

	public void Meow () {
		PlaySE("Meow", 0.6f, Random.Range(0.9f, 1.2f));
	}

	// Effects

	public void ShowTapEffect (Vector3 position, float scale) {
		ParticleSystem effect = Instantiate(tapEffect);
		effect.transform.position = position;
		effect.transform.localScale = Vector3.one * scale;
		effect.transform.SetParent(transform, true);
		effect.Play();
	}

	/// <summary>
	/// Tweens the alpha of the target's CanvasGroup, else of its own SpriteRenderer, Graphic or
	/// TextMesh. A new fade of the same target replaces the running one.
	/// </summary>
	public void Fade (GameObject target, float alpha, float duration, float delay = 0.0f, TweenCallback action = null) {
		Component component = target.GetComponent<CanvasGroup>();
		if (component == null) component = target.GetComponent<SpriteRenderer>();
		if (component == null) component = target.GetComponent<Graphic>();
		if (component == null) component = target.GetComponent<TextMesh>();
		component.DOKill();
		DOTween.To(() => GetAlpha(component), (a) => SetAlpha(component, a), alpha, duration).SetDelay(delay).SetTarget(component).OnComplete(action);
	}

	private float GetAlpha (Component component) {
		if (component is CanvasGroup) return ((CanvasGroup)component).alpha;
		if (component is SpriteRenderer) return ((SpriteRenderer)component).color.a;
		if (component is Graphic) return ((Graphic)component).color.a;
		return ((TextMesh)component).color.a;
	}

	private void SetAlpha (Component component, float alpha) {
		if (component is CanvasGroup) {
			((CanvasGroup)component).alpha = alpha;
		} else if (component is SpriteRenderer) {
			SpriteRenderer spriteRenderer = (SpriteRenderer)component;
			spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
		} else if (component is Graphic) {
			Graphic graphic = (Graphic)component;
			graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
		} else {
			TextMesh textMesh = (TextMesh)component;
			textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);
		}
	}

	/// <summary>
	/// A looping punch of the target's scale; callers stop it with DOKill on its transform.
	/// </summary>
	public void Highlighting (GameObject target, float power = 1.0f) {
		target.transform.DOKill();
		target.transform.localScale = Vector3.one;
		target.transform.DOPunchScale(Vector3.one * 0.1f * power, 1.0f, 1, 1.0f).SetLoops(-1);
	}

	/// <summary>
	/// Turns the EventSystem on or off; while it is off no tap reaches anything.
	/// </summary>
	public void SetEnable (bool flg) {
		eventSystem.enabled = flg;
	}

	// Screens

	public void ShowHome () {
		SetEnable(false);
		if (playerData.catIDList.Count > 0) {
			home.ShowCollectionButton(0.3f);
		}
		home.Show(0.3f, () => {
			SetEnable(true);
		});
	}

	public void OptionButtonDown () {
		childLock.Show(OpenOption);
	}

	public void OptionButtonUp () {
		childLock.Hide();
	}

	private void OpenOption () {
		ChangeScreen(home.Hide, option.Show);
	}

	public void ShowRanking () {
		PlaySE("Click", 0.4f);
		home.ShowIndicator();
		RankingManager.Instance.ShowLeaderboardUI((bool isFailed) => {
			home.HideIndicator();
		});
	}

	public void ShowCollection () {
		PlaySE("Ok", 0.8f);
		ChangeScreen(home.Hide, collection.Show);
	}

	public void ShowCredits () {
		PlaySE("Click", 0.4f);
		ChangeScreen(option.Hide, credits.Show);
	}

	public void BackToOption () {
		PlaySE("Ok", 0.8f);
		ChangeScreen(credits.Hide, option.Show);
	}

	/// <summary>
	/// Hides one screen, then shows the other, with input off until the new one is in.
	/// </summary>
	private void ChangeScreen (System.Action<float, TweenCallback> hide, System.Action<float, TweenCallback> show) {
		SetEnable(false);
		hide(0.3f, () => {
			show(0.3f, () => {
				SetEnable(true);
			});
		});
	}

	public void Restore () {
		purchaser.RestorePurchases();
	}

	public void ResultHome () {
		SetEnable(false);
		PlaySE("Ok", 0.8f);
		result.Hide(0.3f, ShowHome);
	}

	public void Share () {
		Application.OpenURL(string.Format(GetLocalizeText("shareURL"), score));
	}

	public void MoveToStore () {
		Application.OpenURL(GetLocalizeText("storeURL"));
	}

	public void MoveToDeveloper () {
		Application.OpenURL(GetLocalizeText("developerURL"));
	}

	// Game

	public void GameStart () {
		score = 0;
		round = 0;
		space.Hide(0);
		currentLand = land;
		energy.Reset();
		starCounter.SetNum(0);
		energy.Show(0.3f);
		starCounter.Show(0.3f);
		timer.Show(0.3f);
		window.Show(0.3f, NextRound);
	}

	/// <summary>
	/// Round n has min(n + 1, 24) cats: one target drawn from all cats and the rest drawn from the
	/// other cats, shuffled. A full energy gauge sends the round to space by rocket; the round after
	/// space comes back to the land with higo on the window's cover.
	/// </summary>
	private void NextRound () {
		round++;
		int windowType = WindowController.WindowTypeRound;
		if (energy.IsMax()) {
			energy.Reset();
			PlaySE("Warp");
			rocket.Launch(1.5f);
			windowType = WindowController.WindowTypeRocket;
			currentLand = space;
		} else if (currentLand == space) {
			windowType = WindowController.WindowTypeHigo;
			currentLand = land;
		}

		CatData target = catDataList[Random.Range(0, catDataList.Count)];
		List<CatData> others = new List<CatData>(catDataList);
		others.Remove(target);
		List<int> idList = new List<int>();
		idList.Add(target.id);
		for (int i = 1; i < Mathf.Min(round + 1, MaxCatNum); i++) {
			idList.Add(others[Random.Range(0, others.Count)].id);
		}
		for (int i = idList.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			int id = idList[i];
			idList[i] = idList[j];
			idList[j] = id;
		}

		// The target carries a star on every other round, on every round with the star booster.
		int star = (playerData.purchased || round % 2 == 1) ? 1 : 0;
		if (currentLand == land) {
			int scenery = Random.Range(0, foregroundList.Count);
			land.ResetLand(foregroundList[scenery], backgroundList[scenery]);
		}
		currentLand.ResetCat(target.id, idList, star);
		timer.Reset(TimerSec, HurrySec);

		window.Close(round, windowType, 0.3f, () => {
			window.Reset(target.id);
			currentLand.Show(0.5f, false, () => {
				window.Open(0.3f, () => {
					isPlaying = true;
					timer.Play();
					SetEnable(true);
				});
			});
		});
	}

	public void Hint (int id) {
		if (isPlaying) {
			currentLand.Hint(id);
		}
	}

	public void Incorrect (CatController cat) {
		cat.Incorrect();
	}

	public void AddEnergy () {
		energy.Add(1);
	}

	public void AddPoint (CatController cat) {
		score += cat.GetData().point;
	}

	public void Success () {
		isPlaying = false;
		timer.Pause();
		SetEnable(false);
		TweenCallback next = () => {
			currentLand.Hide(0.5f, false, NextRound);
		};
		if (currentLand == space) {
			window.Higo(next);
		} else {
			window.Success(next);
		}
	}

	private void TimeUp () {
		isPlaying = false;
		SetEnable(false);
		currentLand.Runaway();
		timer.Hide(0.3f);
		energy.Hide(0.3f);
		window.Hide(0.3f);

		bool isNewRecord = score > playerData.best;
		if (isNewRecord) {
			playerData.best = score;
			SavePlayerData();
		}
		RankingManager.Instance.ReportScore(RankingConfig.RankingType.HighScore, playerData.best);
		result.Show(score, isNewRecord);
	}

	public int GetStarQuotaByLevel (int level) {
		return level * 5;
	}

	public void Finish () {
		SetEnable(true);
	}

	// Gift

	/// <summary>
	/// Draws a cat by rarity (a cat of rarity r is drawn with weight 1/r), adds it to the collection
	/// when new, levels up and empties the stars.
	/// </summary>
	public void OpenGift () {
		SetEnable(false);
		float total = 0;
		foreach (CatData data in catDataList) {
			total += 1.0f / data.rarity;
		}
		float r = Random.Range(0, total);
		CatData cat = catDataList[catDataList.Count - 1];
		foreach (CatData data in catDataList) {
			r -= 1.0f / data.rarity;
			if (r <= 0) {
				cat = data;
				break;
			}
		}

		bool isNew = playerData.catIDList.IndexOf(cat.id) < 0;
		if (isNew) {
			playerData.catIDList.Add(cat.id);
		}
		playerData.level++;
		playerData.star = 0;
		SavePlayerData();
		result.OpenGift(cat.id, isNew, () => {
			SetEnable(true);
		});
	}

	// Purchase

	public void Buy () {
		purchaser.BuyNonConsumable();
	}

	public void PurchaseFinish (int purchaseType) {
		option.PurchaseFinish();
	}

	public void PurchaseCancel (int purchaseType) {
		option.PurchaseCancel();
	}

	public void SetPriceText (string text) {
		option.SetPriceText(text);
	}
}
