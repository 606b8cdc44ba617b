// The game scene, built in code: GameController with its controllers, the two lands (the second
// carries SpaceController), the window, the rocket, the UI and the prefabs, kept out of the scene
// under an inactive root until they are instantiated. Each button is wired to the method meant for it.
using System.Collections.Generic;
using TouchScript.Examples;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

public static class GameScene
{
    public static EventSystem Build()
    {
        var s = new SceneBuilder();
        // The camera is tagged MainCamera and carries a TouchLayer, so touches sent through
        // TouchManager can reach gesture objects in the world.
        GameObject camera = s.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<TouchLayer>();
        EventSystem eventSystem = s.Add<EventSystem>("EventSystem");
        s.Add<RankingManager>("RankingManager");
        GameController gc = s.Add<GameController>("GameController");
        // The controller gets the same EventSystem that Build returns, and the host treats input
        // as off while that EventSystem is disabled.
        gc.eventSystem = eventSystem;
        gc.purchaser = gc.gameObject.AddComponent<Purchaser>();

        // Prefabs; effect copies go by KillMe.
        GameObject prefabs = s.Obj("Prefabs");
        // Local helper for effect prefabs: each one sits under the inactive Prefabs root and
        // carries KillMe with a one-second Delay.
        ParticleSystem Effect(string name)
        {
            ParticleSystem effect = s.Add<ParticleSystem>(name, prefabs.transform);
            effect.gameObject.AddComponent<KillMe>().Delay = 1;
            return effect;
        }
        // The tap effect goes straight to the controller; the other effects are handed to the
        // objects that use them.
        gc.tapEffect = Effect("TapEffect");
        StarController star = s.Add<StarController>("Star", prefabs.transform);
        star.gameObject.AddComponent<SpriteRenderer>().sprite = Art("Star");
        ParticleSystem getStar = Effect("GetStarEffect");
        ParticleSystem run = Effect("RunEffect");
        // The cat prefab lives under Prefabs and stays inactive until a copy is made; the window
        // builds its own cat further down with the same star and effects.
        CatController cat = Cat(s, "Cat", prefabs.transform, star, getStar, run);
        CloudController cloud = s.Add<CloudController>("Cloud", prefabs.transform);
        // The cloud's main part is a sprite with no art, so Describe lists it only if another part
        // of the object adds text.
        cloud.main = s.Sprite("Main", cloud.transform).gameObject;
        CollectionItem item = s.Add<CollectionItem>("CollectionItem", prefabs.transform);
        // Every collection item points at the prefab cat built above, not at the window's cat.
        item.catController = cat;
        item.picture = s.Sprite("Picture", item.transform, "Unknown").gameObject;
        item.pointLabel = s.Add<TextMesh>("Point", item.transform);
        ParticleSystem spark = Effect("SparkEffect");

        // World
        gc.land = Land<LandController>(s, "Land", cat, cloud);
        // Land's constraint requires a LandController, so SpaceController must derive from it for
        // this call to compile.
        gc.space = Land<SpaceController>(s, "Space", cat, cloud);
        // Space gets its art at build time; the game lands get theirs from the two lists below.
        gc.space.ResetLand(Art("SpaceForeground"), Art("SpaceBackground"));
        // Both lists use the order meadow, beach, snow, so the same index names the same place in
        // each.
        gc.foregroundList = new List<Sprite> { Art("MeadowForeground"), Art("BeachForeground"), Art("SnowForeground") };
        gc.backgroundList = new List<Sprite> { Art("MeadowBackground"), Art("BeachBackground"), Art("SnowBackground") };

        WindowController window = s.Add<WindowController>("Window");
        // The sorting layer name must exist in the project's sorting layers for the window sprite
        // to draw where it is meant to.
        window.gameObject.AddComponent<SpriteRenderer>().sortingLayerName = "Window";
        // The window's own cat is a scene object, separate from the prefab cat, but it shares the
        // star prefab and the two effect prefabs.
        window.catController = Cat(s, "Cat", window.transform, star, getStar, run);
        window.cover = s.Sprite("Cover", window.transform).gameObject;
        window.label = s.Add<TextMesh>("Label", window.cover.transform);
        window.rocket = s.Sprite("Rocket", window.cover.transform, "Rocket").gameObject;
        window.higo = s.Sprite("Higo", window.cover.transform, "Higo").gameObject;
        window.sunBurst = s.Sprite("SunBurst", window.transform, "SunBurst").gameObject;
        // The sun burst starts hidden, so it does not show up in a look until something turns it
        // on.
        window.sunBurst.SetActive(false);
        window.sparkEffect = spark;
        gc.window = window;

        // The rocket is a root object, but Load is told to leave it inactive along with the
        // prefabs.
        RocketController rocket = s.Add<RocketController>("Rocket");
        rocket.gameObject.AddComponent<SpriteRenderer>().sprite = Art("Rocket");
        rocket.rocketEffect = Effect("RocketEffect");
        rocket.fire = s.Sprite("Fire", rocket.transform).gameObject;
        gc.rocket = rocket;

        // UI
        Canvas canvas = s.Add<Canvas>("Canvas", null, true);
        // The canvas sorting layer keeps the UI in its own layer, apart from the sprites on the
        // Window layer.
        canvas.sortingLayerName = "UI";
        gc.canvas = canvas;
        Transform ui = canvas.transform;

        // Every UI element is made with ui set to true, so it gets a RectTransform, which Rect
        // casts to.
        HomeController home = s.Add<HomeController>("Home", ui, true);
        home.playButton = PlayButton(s, "PlayButton", home.transform);
        home.optionButton = Rect(s.Text("OptionButton", home.transform, "Options"));
        // The options label uses an EventTrigger, not a Button, so pressing and releasing call two
        // separate controller methods; the host fires these entries on pointer down and up.
        EventTrigger trigger = home.optionButton.gameObject.AddComponent<EventTrigger>();
        trigger.triggers.Add(Entry(EventTriggerType.PointerDown, gc.OptionButtonDown));
        trigger.triggers.Add(Entry(EventTriggerType.PointerUp, gc.OptionButtonUp));
        home.rankingButton = Rect(s.Button("RankingButton", home.transform, "Ranking", gc.ShowRanking));
        // The ranking and collection buttons start inactive, so a look does not list them and they
        // cannot be targeted until something turns them on.
        home.rankingButton.gameObject.SetActive(false);
        home.collectionButton = Rect(s.Button("CollectionButton", home.transform, "Collection", gc.ShowCollection));
        home.collectionButton.gameObject.SetActive(false);
        home.bestLabel = s.Text("Best", home.transform, "");
        // The sign-in indicator is built with its label and then hidden.
        home.indicator = s.Text("Indicator", home.transform, "Signing in...").gameObject.AddComponent<ActivityIndicator>();
        home.indicator.gameObject.SetActive(false);
        gc.home = home;

        TimerController timer = s.Add<TimerController>("Timer", ui, true);
        timer.bar = s.Image("Bar", timer.transform);
        // The bar's width of 400 is one of the inputs to the time gauge that Gauge computes.
        timer.bar.rectTransform.sizeDelta = new Vector2(400, 40);
        timer.clock = s.Image("Clock", timer.transform);
        timer.needle = s.Image("Needle", timer.transform);
        timer.stripe = s.Image("Stripe", timer.transform);
        gc.timer = timer;

        EnergyController energy = s.Add<EnergyController>("Energy", ui, true);
        energy.frame = s.Image("Frame", energy.transform);
        energy.bar = s.Image("Bar", energy.transform);
        gc.energy = energy;

        StarCounter starCounter = s.Add<StarCounter>("StarCounter", ui, true);
        // The tag lets code find this object by looking up the StarCounter tag.
        starCounter.gameObject.tag = "StarCounter";
        starCounter.label = s.Text("Label", starCounter.transform, "0");
        gc.starCounter = starCounter;

        // The result screen gets the shared cat, star and spark prefabs plus its own AwardEffect
        // prefab.
        gc.result = Result(s, ui, gc, canvas, cat, star, starCounter, spark, Effect("AwardEffect"));

        CollectionController collection = s.Add<CollectionController>("Collection", ui, true);
        collection.gameObject.AddComponent<CanvasGroup>();
        collection.title = Rect(s.Text("Title", collection.transform, "Collection"));
        // The box is a plain object, not a UI object, so it has a Transform rather than a
        // RectTransform.
        collection.collectionBox = s.Obj("Box", collection.transform);
        collection.completed = s.Text("Completed", collection.transform, "Completed!").gameObject;
        collection.closeButton = Rect(s.Button("Close", collection.transform, "Close", collection.Close));
        collection.collectionItem = item;
        gc.collection = collection;

        // The options dialog and the calculator lock inside it are built by Option.
        gc.option = Option(s, ui, gc);

        CreditsController credits = s.Add<CreditsController>("Credits", ui, true);
        credits.gameObject.AddComponent<CanvasGroup>();
        s.Text("Staff", credits.transform, "Made by the developer and friends. Thank you for playing!");
        // Back on the credits screen calls the game controller, not the credits controller.
        credits.closeButton = Rect(s.Button("Back", credits.transform, "Back", gc.BackToOption));
        gc.credits = credits;

        ChildLockController childLock = s.Add<ChildLockController>("ChildLock", ui, true);
        childLock.gameObject.AddComponent<CanvasGroup>();
        childLock.meter = s.Image("Meter", childLock.transform);
        // The child lock starts inactive; its meter's fill is read by Gauge as the held
        // percentage.
        childLock.gameObject.SetActive(false);
        gc.childLock = childLock;

        // Every root except Prefabs and the Rocket is activated here, once all references are set.
        s.Load(prefabs, rocket.gameObject);
        // Returning the EventSystem lets the host switch input off whenever the game disables it.
        return eventSystem;
    }

    /// <summary>
    /// Wraps a parameterless action as an EventTrigger entry, so controller methods that take no
    /// arguments can listen.
    /// </summary>
    private static EventTrigger.Entry Entry(EventTriggerType type, UnityEngine.Events.UnityAction action)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        // The event data passed to the callback is thrown away, which is why the host can invoke
        // entries with a bare BaseEventData.
        entry.callback.AddListener(data => action());
        return entry;
    }

    // The cat and its parts: three eyes a side, three brows, the patterns that the cat data names.
    private static CatController Cat(SceneBuilder s, string name, Transform parent, StarController star, ParticleSystem getStar, ParticleSystem run)
    {
        CatController cat = s.Add<CatController>(name, parent);
        // Rigidbody2D and ConstantForce2D are added to each cat, whether it is the prefab or the
        // window's.
        cat.gameObject.AddComponent<Rigidbody2D>();
        cat.gameObject.AddComponent<ConstantForce2D>();
        cat.shadow = s.Obj("Shadow", cat.transform);
        cat.shadowMain = s.Sprite("ShadowMain", cat.shadow.transform);
        cat.body = s.Sprite("Body", cat.transform);
        // The press gesture and collider are on the body, not on the cat root, and Describe prints
        // the cat summary only on the body object.
        cat.body.gameObject.AddComponent<PressGesture>();
        cat.body.gameObject.AddComponent<CircleCollider2D>();
        Transform body = cat.body.transform;
        cat.bodyShadow = s.Sprite("BodyShadow", body);
        cat.bodyFrame = s.Sprite("BodyFrame", body);
        // The frame is scaled to 1.1 times the body and drawn around it; the ear frames below use
        // the same 1.1 factor.
        cat.bodyFrame.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        cat.earL = s.Sprite("EarL", body);
        cat.earL.transform.localPosition = new Vector3(-0.3f, 0.4f);
        cat.earR = s.Sprite("EarR", body);
        cat.earR.transform.localPosition = new Vector3(0.3f, 0.4f);
        cat.earFrameL = s.Sprite("EarFrameL", cat.earL.transform);
        cat.earFrameL.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        cat.earFrameR = s.Sprite("EarFrameR", cat.earR.transform);
        cat.earFrameR.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        cat.whiskersL = s.Obj("WhiskersL", body);
        cat.whiskersL.transform.localPosition = new Vector3(-0.3f, 0);
        cat.whiskersBodyL = s.Sprite("Whiskers", cat.whiskersL.transform);
        cat.whiskersR = s.Obj("WhiskersR", body);
        cat.whiskersR.transform.localPosition = new Vector3(0.3f, 0);
        cat.whiskersBodyR = s.Sprite("Whiskers", cat.whiskersR.transform);
        cat.pattern = s.Add<CatPatternController>("Pattern", body);
        // The pattern order is Stripes, Patch, Spots, so index 1 in patternList is always the
        // patch.
        cat.pattern.patternList = new List<SpriteRenderer> { s.Sprite("Stripes", cat.pattern.transform), s.Sprite("Patch", cat.pattern.transform), s.Sprite("Spots", cat.pattern.transform) };

        CatFaceController face = s.Add<CatFaceController>("Face", body);
        face.shock = s.Sprite("Shock", face.transform);
        face.nose = s.Sprite("Nose", face.transform);
        face.mouth = s.Sprite("Mouth", face.transform);
        face.browL = s.Sprite("BrowL", face.transform);
        face.browR = s.Sprite("BrowR", face.transform);
        face.cheekL = s.Sprite("CheekL", face.transform);
        face.cheekR = s.Sprite("CheekR", face.transform);
        face.eyeLList = new List<SpriteRenderer>();
        face.eyeRList = new List<SpriteRenderer>();
        // Left and right are added in the same pass, so index 0 is Normal, 1 is Smile and 2 is
        // Shock in both eye lists.
        foreach (string eye in new[] { "Normal", "Smile", "Shock" })
        {
            face.eyeLList.Add(s.Sprite("EyeL" + eye, face.transform));
            face.eyeRList.Add(s.Sprite("EyeR" + eye, face.transform));
        }
        // The brow sprites run up, flat, down, in the index order of browList.
        face.browList = new List<Sprite> { Art("BrowUp"), Art("BrowFlat"), Art("BrowDown") };
        cat.face = face;

        cat.bodyItem = s.Sprite("BodyItem", body);
        cat.faceItem = s.Sprite("FaceItem", face.transform);
        cat.hint = s.Sprite("Hint", cat.transform, "Hint").gameObject;
        cat.starController = star;
        cat.getStarEffect = getStar;
        cat.runEffect = run;
        return cat;
    }

    /// <summary>
    /// The constraint admits LandController and its subclasses, so one layout serves both the
    /// meadow land and space.
    /// </summary>
    private static T Land<T>(SceneBuilder s, string name, CatController cat, CloudController cloud) where T : LandController
    {
        T land = s.Add<T>(name);
        // Lands have no parent, so this local position is also the world position.
        land.transform.localPosition = new Vector3(0, -11);
        land.catController = cat;
        land.cloud = cloud;
        land.background = s.Sprite("Background", land.transform);
        land.field = s.Obj("Field", land.transform);
        // The field sits 10 units above the land root, putting it at world y -1 (-11 + 10).
        land.field.transform.localPosition = new Vector3(0, 10);
        land.frame = s.Obj("Frame", land.field.transform);
        // The frame is stretched 4.8 times vertically only; x and z keep scale 1.
        land.frame.transform.localScale = new Vector3(1, 4.8f, 1);
        land.foreground = s.Sprite("Foreground", land.transform);
        return land;
    }

    /// <summary>
    /// Used for the home screen's Play and the result screen's PlayAgain; each button calls its own
    /// controller's Click.
    /// </summary>
    private static PlayButtonController PlayButton(SceneBuilder s, string name, Transform parent)
    {
        PlayButtonController play = s.Add<PlayButtonController>(name, parent, true);
        play.button = Rect(s.Button("Button", play.transform, "Play", play.Click));
        return play;
    }

    private static ResultController Result(SceneBuilder s, Transform ui, GameController gc, Canvas canvas, CatController cat, StarController star, StarCounter starCounter, ParticleSystem spark, ParticleSystem award)
    {
        ResultController result = s.Add<ResultController>("Result", ui, true);
        result.gameObject.AddComponent<CanvasGroup>();
        result.timesUp = Rect(s.Text("TimesUp", result.transform, "Time's up!"));
        // Rect returns the RectTransform, which exists because Image is always built as a UI
        // object.
        result.sunBurst = Rect(s.Image("SunBurst", result.transform, "SunBurst"));
        result.scoreLabel = s.Text("Score", result.transform, "0");
        result.bestLabel = s.Text("Best", result.transform, "");

        GiftController gift = s.Add<GiftController>("Gift", result.transform, true);
        Image boxImage = s.Image("Box", gift.transform, "GiftBox");
        // The Button goes on the image object, so the host finds it there when a tap on Box is
        // released.
        gift.box = boxImage.gameObject.AddComponent<Button>();
        gift.box.targetGraphic = boxImage;
        gift.box.onClick.AddListener(gc.OpenGift);
        RingCatController ring = s.Add<RingCatController>("RingCat", gift.transform, true);
        ring.body = s.Image("Ring", ring.transform, "Ring");
        ring.tale = s.Image("Tale", ring.transform);
        // The face wrapper is a UI object, so the face image inside it is placed by the wrapper's
        // RectTransform.
        ring.faceWrapper = Rect(s.Obj("FaceWrapper", ring.transform, true).transform);
        ring.face = s.Image("Face", ring.faceWrapper, "RingCatFace").gameObject;
        ring.label = s.Text("Label", ring.transform, "");
        gift.ringCat = ring;
        gift.twinkleEffect = s.Add<ParticleSystem>("Twinkle", gift.transform);
        result.gift = gift;

        result.homeButton = Rect(s.Button("Home", result.transform, "Home", gc.ResultHome));
        result.shareButton = Rect(s.Button("Share", result.transform, "Share", gc.Share));
        result.playButton = PlayButton(s, "PlayAgain", result.transform);
        result.starCounter = starCounter;
        result.starController = star;

        PresentController present = s.Add<PresentController>("Present", result.transform, true);
        present.gameObject.AddComponent<Image>();
        // Clicking anywhere on the present closes the gift through the result controller.
        present.gameObject.AddComponent<Button>().onClick.AddListener(result.CloseGift);
        // The present is given the UI canvas and the prefab cat.
        present.canvas = canvas;
        present.catController = cat;
        present.burst = s.Image("Burst", present.transform, "Burst");
        present.labels = s.Text("New", present.transform, "NEW!").gameObject;
        present.pointLabel = s.Text("Point", present.labels.transform, "");
        present.twinkleEffect = s.Add<ParticleSystem>("Twinkle", present.transform);
        result.present = present;
        result.sparkEffect = spark;
        result.awardEffect = award;
        return result;
    }

    private static OptionController Option(SceneBuilder s, Transform ui, GameController gc)
    {
        OptionController option = s.Add<OptionController>("Option", ui, true);
        option.gameObject.AddComponent<CanvasGroup>();
        // All dialog controls are children of the Dialog RectTransform, while the calculator lock
        // hangs off the option root.
        option.dialog = Rect(s.Obj("Dialog", option.transform, true).transform);
        Transform dialog = option.dialog;
        option.closeButton = s.Button("Close", dialog, "Close", option.Close).gameObject;
        option.bgmToggle = s.Toggle("Music", dialog, "Music", option.ChangeBGM);
        option.seToggle = s.Toggle("Sound", dialog, "Sound", option.ChangeSE);
        option.cat = Rect(s.Image("RateCat", dialog, "RateCat"));
        // Rate is built with an empty label; the Text on the same object is kept as rateLabel for
        // the controller to fill in.
        Button rate = s.Button("Rate", dialog, "", option.Rate);
        option.rate = Rect(rate);
        // Button builds each button on a Text object, so GetComponent<Text> on the button returns
        // its own label.
        option.rateLabel = rate.GetComponent<Text>();
        option.banner = s.Image("Banner", dialog, "StarBooster");
        // The banner image is made clickable by adding a Button, with a Shadow for looks.
        option.banner.gameObject.AddComponent<Button>().onClick.AddListener(option.Confirm);
        option.banner.gameObject.AddComponent<Shadow>();
        option.bannerPurchased = Art("StarBoosterPurchased");
        option.priceLabel = s.Text("Price", option.banner.transform, "");
        option.restoreButton = s.Button("Restore", dialog, "", gc.Restore);
        option.restoreLabel = option.restoreButton.GetComponent<Text>();
        // Policy, Credits and Developer keep only their labels; their clicks are already wired by
        // Button.
        option.policyLabel = s.Button("Policy", dialog, "", option.Policy).GetComponent<Text>();
        option.creditsLabel = s.Button("Credits", dialog, "", gc.ShowCredits).GetComponent<Text>();
        option.developerLabel = s.Button("Developer", dialog, "", option.Developer).GetComponent<Text>();

        CalculatorLockController calculator = s.Add<CalculatorLockController>("CalculatorLock", option.transform, true);
        calculator.gameObject.AddComponent<CanvasGroup>();
        calculator.questionLabel = s.Text("Question", calculator.transform, "");
        calculator.answerLabel = s.Text("Answer", calculator.transform, "");
        // One button per digit from 0 to 9, ten in all.
        for (int i = 0; i <= 9; i++)
        {
            // The loop variable of a for statement is shared by all iterations, so each lambda
            // needs its own copy to type the right digit.
            int digit = i;
            s.Button("Digit" + digit, calculator.transform, digit.ToString(), () => calculator.Type(digit));
        }
        s.Button("OK", calculator.transform, "OK", calculator.Ok);
        s.Button("Cancel", calculator.transform, "Cancel", calculator.Cancel);
        // The calculator lock is built fully wired, then hidden inside the option screen.
        calculator.gameObject.SetActive(false);
        option.calculatorLock = calculator;
        return option;
    }

    // The level of the gauges, as the player sees them.
    public static string Gauge(GameObject go)
    {
        // Each check tests one gauge component; an object with none gets null, and Describe then
        // adds no gauge text.
        TimerController timer = go.GetComponent<TimerController>();
        if (timer != null)
        {
            // The percentage is the bar's x position divided by a length derived from both widths;
            // for a clock 100 wide and the 400 bar, end is 50 - 400 - 5 = -355, so x = -177.5
            // reads 50%.
            float end = timer.clock.rectTransform.sizeDelta.x / 2 - timer.bar.rectTransform.sizeDelta.x - 5;
            return "time used " + Mathf.RoundToInt(100 * timer.bar.rectTransform.anchoredPosition.x / end) + "%";
        }
        EnergyController energy = go.GetComponent<EnergyController>();
        // Bar scale y times 25 gives the count; 0.4 reads 10/25, and "full" is added when IsMax
        // says so.
        if (energy != null) return "energy " + Mathf.RoundToInt(energy.bar.rectTransform.localScale.y * 25) + "/25" + (energy.IsMax() ? " full" : "");
        ChildLockController childLock = go.GetComponent<ChildLockController>();
        // The fill amount is shown as a percentage: 0.333 prints 33%.
        if (childLock != null) return "held " + Mathf.RoundToInt(childLock.meter.fillAmount * 100) + "%";
        return null;
    }
}
