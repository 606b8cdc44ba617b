/*
 * Each test starts on its own temporary PlayerPrefs file with a fixed random seed, Linux, a
 * reachable network, English LANG and no store left from earlier tests, then builds the game scene
 * with Start and drives it by taps, holds and waits. Sounds, opened addresses and popups are
 * printed, so Printed captures the console for assertions, and Saved decrypts the stored player
 * data so checks see what was written. Start may run twice in one test to act as a second launch
 * on the same file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's jobs, played through the scene as the host builds it, each with its own PlayerPrefs file.
public partial class GameTests : IDisposable
{
    private readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    private Host host;
    private GameController gc;

    public GameTests()
    {
        // Setting the path also drops the stub's cached values, so nothing read for another test's
        // file is kept.
        PlayerPrefs.path = prefs;
        UnityEngine.Random.InitState(7);
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        // The purchaser keeps its store in statics, as the engine keeps them across scenes.
        typeof(Purchaser).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // Purchases are declined unless a test approves them.
        UnityEngine.Purchasing.UnityPurchasing.ApprovePurchasesForTest(false);
    }

    /// <summary>
    /// Deleting a file that was never written does not throw.
    /// </summary>
    public void Dispose() => File.Delete(prefs);

    private void Start()
    {
        host = new Host(GameScene.Build);
        gc = UnityEngine.Object.FindObjectOfType<GameController>();
    }

    private string Printed(Action action)
    {
        // Restored in finally so a failing action does not leave the console captured for later
        // tests.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    private string Run(params string[] commands) => Printed(() => Array.ForEach(commands, host.Run));

    private void Tap(Component c) => host.Hold(c.gameObject, 0);

    /// <summary>
    /// Only cats whose direct parent is named Field count as the crowd in play.
    /// </summary>
    private CatController[] Cats => UnityEngine.Object.FindObjectsOfType<CatController>().Where(c => c.transform.parent != null && c.transform.parent.name == "Field").ToArray();

    private CatController Target => Cats.First(c => c.IsTarget() && !c.IsFreeze());

    private void Play()
    {
        Run("tap Canvas/Home/PlayButton/Button", "wait 2");
    }

    // Finds the target of each round, then lets the time run out and the result finish.
    private void PlayGame(int finds)
    {
        Play();
        for (int i = 0; i < finds; i++)
        {
            Tap(Target.body);
            host.Wait(3);
        }
        host.Wait(20);
    }

    /// <summary>
    /// Reads back what was persisted, decrypting and then parsing it, rather than the game's
    /// in-memory data.
    /// </summary>
    private PlayerData Saved() => JsonUtility.FromJson<PlayerData>(Crypt.Decrypt(PlayerPrefs.GetString("PlayerData")));

    [Fact]
    public void G1_HomeShowsPlayAndOptions_BestAndRankingAfterAScoredGame()
    {
        Start();
        Run("look");
        // Order matters: the shown paths must be exactly these two, in this order, before any
        // game.
        Assert.Equal(new[] { "Canvas/Home/PlayButton/Button", "Canvas/Home/OptionButton" }, host.Shown.Select(PlayerLoop.PathOf));
        PlayGame(1);
        Run("tap Canvas/Result/Home", "wait 1", "look");
        Assert.Contains("Canvas/Home/RankingButton", host.Shown.Select(PlayerLoop.PathOf));
        Assert.Equal(gc.GetPlayerData().best.ToString(), gc.home.bestLabel.text);
        Assert.False(gc.home.collectionButton.gameObject.activeSelf);
    }

    [Fact]
    public void G2_PlayOpensTheWindowOnTheTargetAndTheLandOnTheCrowd()
    {
        Start();
        Play();
        Assert.Equal(2, Cats.Length);
        Assert.Equal(Target.GetData().id, gc.window.catController.GetData().id);
        Assert.Equal("1", gc.window.label.text);
        Assert.True(gc.land.gameObject.activeSelf && gc.energy.gameObject.activeSelf && gc.starCounter.gameObject.activeSelf);
        // The timer bar's x must fall over one second as the round's time runs down.
        float x = gc.timer.bar.rectTransform.anchoredPosition.x;
        host.Wait(1);
        Assert.True(gc.timer.bar.rectTransform.anchoredPosition.x < x);
    }

    [Fact]
    public void G3_TheTargetGivesPointsEnergyAndItsStar_AndTheNextRoundHasOneMoreCat()
    {
        Start();
        Play();
        CatController target = Target;
        Assert.Contains("[sound] Correct", Printed(() => Tap(target.body)));
        host.Wait(1.5f);
        Assert.Equal(1, gc.starCounter.GetNum());
        // One find fills 1/25 of the energy gauge, 0.04, so the 25 finds of the rocket test fill
        // it.
        Assert.Equal(1 / 25f, gc.energy.bar.rectTransform.localScale.y, 3);
        host.Wait(2);
        // By 3.5 s after the find the next round is up with one more cat: 2 + 1 = 3.
        Assert.Equal(3, Cats.Length);
        Assert.Equal("2", gc.window.label.text);
        Tap(Target.body);
        host.Wait(3);
        // Without the booster the second find adds no star; the purchase test expects two.
        Assert.Equal(1, gc.starCounter.GetNum());
    }

    [Fact]
    public void G4_AWrongCatTurnsRedShockedAndFrozen_AndIgnoresASecondTap()
    {
        Start();
        Play();
        Tap(Target.body);
        host.Wait(3.5f);
        CatController wrong = Cats.First(c => c.GetData().id != Target.GetData().id);
        Color before = wrong.body.color;
        Assert.Contains("[sound] Incorrect", Printed(() => Tap(wrong.body)));
        // A wrong cat's red channel rises by 0.9; frozen, it answers a second tap with no sound.
        Assert.Equal(before.r + 0.9f, wrong.body.color.r, 3);
        Assert.True(wrong.IsFreeze() && wrong.face.shock.gameObject.activeSelf);
        Assert.DoesNotContain("[sound]", Printed(() => Tap(wrong.body)));
    }

    [Fact]
    public void G5_TheWindowsCatShowsTheHintOnTheMatchingCat()
    {
        Start();
        Play();
        Tap(gc.window.catController.body);
        Assert.True(Target.hint.activeSelf);
        Assert.All(Cats.Where(c => c.GetData().id != Target.GetData().id), c => Assert.False(c.hint.activeSelf));
    }

    [Fact]
    public void G6_AFullGaugeGoesToSpaceByRocket_ThenHigoBringsTheRoundBack()
    {
        Start();
        Play();
        for (int i = 0; i < 25; i++)
        {
            Tap(Target.body);
            // The last wait is shorter so the full gauge is checked, and the warp sound caught,
            // before the move to space.
            host.Wait(i < 24 ? 2.7f : 1.2f);
        }
        Assert.True(gc.energy.IsMax());
        Assert.Contains("[sound] Warp", Printed(() => host.Wait(0.5f)));
        Assert.True(gc.window.rocket.activeSelf, "cover rocket");
        Assert.True(gc.rocket.gameObject.activeSelf, "rocket");
        host.Wait(1.5f);
        Assert.True(gc.space.gameObject.activeSelf && !gc.land.gameObject.activeSelf);
        // The gauge is empty again: its scale times 25 rounds to zero.
        Assert.Equal(0, Mathf.RoundToInt(gc.energy.bar.rectTransform.localScale.y * 25));
        CatController wrong = gc.space.catList.First(c => c.GetData().id != gc.window.catController.GetData().id);
        Color before = wrong.body.color;
        Tap(wrong.body);
        // In space a wrong cat loses 0.3 of green instead of turning red.
        Assert.Equal(before.g - 0.3f, wrong.body.color.g, 3);
        Assert.Contains("[sound] Higo", Printed(() => Tap(gc.space.catList.First(c => c.IsTarget()).body)));
        host.Wait(2.5f);
        Assert.True(gc.window.higo.activeSelf);
        host.Wait(1);
        Assert.True(gc.land.gameObject.activeSelf && !gc.space.gameObject.activeSelf);
    }

    [Fact]
    public void G7_TimeUpBlinksRunsAwayCountsUpAndSavesTheNewRecord()
    {
        Start();
        PlayGame(2);
        Assert.Empty(Cats);
        Assert.Equal(gc.GetPlayerData().best.ToString(), gc.result.scoreLabel.text);
        // The prefs file is new, so this first scored game must show a record.
        Assert.Equal("NEW RECORD!", gc.result.bestLabel.text);
        Assert.Equal(gc.GetPlayerData().best, Saved().best);
        Assert.True(Saved().best > 0);
    }

    [Fact]
    public void G7_TheTimerBlinksOnlyInItsLastThreeSeconds()
    {
        Start();
        Play();
        Color normal = gc.timer.bar.color;
        host.Wait(6.8f);
        Assert.Equal(normal, gc.timer.bar.color);
        host.Wait(0.4f);
        // The bar blinks, so one sample may hit its normal colour; up to twelve frames are checked
        // for any change.
        Assert.True(Enumerable.Range(0, 12).Any(i => { host.Wait(Host.FrameTime); return !gc.timer.bar.color.Equals(normal); }));
        Assert.Contains("[sound] TimesUp", Run("wait 3"));
        Assert.Equal(normal, gc.timer.bar.color);
        Assert.All(Cats, c => Assert.True(c.IsFreeze()));
    }

    [Fact]
    public void G17_SaveDataIsEncryptedAndReadBackAtTheNextStart()
    {
        Start();
        PlayGame(1);
        int best = gc.GetPlayerData().best;
        // The raw stored string must not show the field name best, so the data is not kept as
        // plain JSON.
        Assert.DoesNotContain("best", PlayerPrefs.GetString("PlayerData"));
        // Setting the same path drops the cached values, so the second Start reads the file as a
        // new launch would.
        PlayerPrefs.path = prefs;
        Start();
        Assert.Equal(best, gc.GetPlayerData().best);
        Assert.Equal(best.ToString(), gc.home.bestLabel.text);
    }

    [Fact]
    public void G18_TextsInTheSystemLanguage_EnglishWhereEmpty()
    {
        // LANG is read at each access, so setting it before Start chooses the texts.
        Environment.SetEnvironmentVariable("LANG", "ja_JP.UTF-8");
        Start();
        Assert.Equal("購入を復元", gc.option.restoreLabel.text);
        // The developer label is expected in English while the restore label is Japanese.
        Assert.Equal("Developer", gc.option.developerLabel.text);
        Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
        Start();
        Assert.Equal("Restore", gc.option.restoreLabel.text);
    }
}
