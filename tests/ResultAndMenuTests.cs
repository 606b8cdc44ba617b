/*
 * Adds to the same test class the checks that follow a game and those of the menus. Save writes
 * player data the way it is stored, encrypted JSON under PlayerData, so a test can seed progress
 * before Start; OpenOptions holds the option button past the two seconds it needs; Answer and Type
 * solve the options' sum gate and key the answer in through its digit buttons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The result, gift, collection, options, purchase and leaderboard jobs.
public partial class GameTests
{
    private void Save(PlayerData data) => PlayerPrefs.SetString("PlayerData", Crypt.Encrypt(JsonUtility.ToJson(data)));

    private void OpenOptions() => Run("hold Canvas/Home/OptionButton 2.2", "wait 1");

    [Fact]
    public void G8_G9_TheStarsFillTheRingAndTheFullBoxGivesACat()
    {
        // Four stars saved, so the first find brings the ring to its fifth.
        Save(new PlayerData { star = 4 });
        Start();
        Play();
        Tap(Target.body);
        // Waits in 0.1 s steps, up to 30 s, for the ring label to be filled in.
        for (int i = 0; i < 300 && gc.result.gift.ringCat.label.text == ""; i++) host.Wait(0.1f);
        Assert.Equal("4/5", gc.result.gift.ringCat.label.text);
        // Read before the new star lands: 4/5 gives a fill of 0.8.
        Assert.Equal(0.8f, gc.result.gift.ringCat.body.fillAmount, 3);
        Assert.Contains("[sound] AddStar", Run("wait 4"));
        Assert.True(gc.result.gift.box.interactable);

        Assert.Contains("[sound] DrumRoll", Run("tap Canvas/Result/Gift/Box", "wait 2"));
        PlayerData saved = Saved();
        // Opening the full box raises the level from 1 to 2, empties the stars and gives one cat.
        Assert.Equal(2, saved.level);
        Assert.Equal(0, saved.star);
        int cat = Assert.Single(saved.catIDList);
        Assert.True(gc.result.present.labels.activeSelf);
        Assert.Equal(gc.GetCatData(cat).point.ToString(), gc.result.present.pointLabel.text);

        Run("tap Canvas/Result/Present", "wait 2");
        Assert.False(gc.result.present.gameObject.activeSelf);
        // The next ring needs ten stars.
        Assert.Equal("0/10", gc.result.gift.ringCat.label.text);
        Assert.True(gc.result.homeButton.gameObject.activeSelf && gc.result.shareButton.gameObject.activeSelf);
    }

    [Fact]
    public void G9_TheGiftDrawsRareCatsLessOften()
    {
        Start();
        // 300 opens lift the level from 1 to 301 but leave only ten ids in the list.
        for (int i = 0; i < 300; i++) gc.OpenGift();
        Assert.Equal(301, gc.GetPlayerData().level);
        Assert.Equal(10, gc.GetPlayerData().catIDList.Count);
        // Indexed by cat id, 1 to 10; index 0 stays unused.
        int[] draws = new int[11];
        for (int i = 0; i < 3000; i++)
        {
            // The list is cleared before each open so the new id lands at index 0.
            gc.GetPlayerData().catIDList.Clear();
            gc.OpenGift();
            draws[gc.GetPlayerData().catIDList[0]]++;
        }
        // Cat 1 must be drawn more than twice as often as cat 10, and cat 10 at least once in 3000
        // draws.
        Assert.True(draws[1] > 2 * draws[10] && draws[10] > 0);
    }

    [Fact]
    public void G10_PlayAgainHomeAndShare()
    {
        Start();
        PlayGame(1);
        Assert.Contains("[browser] https://example.com/share?score=" + gc.result.scoreLabel.text, Run("tap Canvas/Result/Share"));
        Run("tap Canvas/Result/PlayAgain/Button", "wait 2");
        Assert.Equal(2, Cats.Length);
        Assert.False(gc.result.gameObject.activeSelf);
        // Lets the replayed game run out before going home.
        host.Wait(20);
        Run("tap Canvas/Result/Home", "wait 1");
        Assert.True(gc.home.playButton.gameObject.activeSelf && !gc.result.gameObject.activeSelf);
    }

    [Fact]
    public void G11_TheCollectionShowsOwnedCatsAndPlaceholders()
    {
        Save(new PlayerData { catIDList = { 3, 5 } });
        Start();
        Run("tap Canvas/Home/CollectionButton", "wait 1");
        CollectionItem[] items = gc.collection.GetComponentsInChildren<CollectionItem>();
        Assert.Equal(10, items.Length);
        // Owned cats hide their placeholder picture: only ids 3 and 5, in this order.
        Assert.Equal(new[] { 3, 5 }, items.Where(i => !i.picture.activeSelf).Select(i => i.GetData().id));
        Assert.False(gc.collection.completed.activeSelf);
        Assert.Contains("[sound] Meow", Printed(() => Tap(items.First(i => i.GetData().id == 3).GetComponentsInChildren<CatController>()[0].body)));
        Run("tap Canvas/Collection/Close", "wait 1");
        Assert.False(gc.collection.gameObject.activeSelf);
        Assert.True(gc.home.gameObject.activeSelf);

        // Saving all ten ids and starting again shows the completed mark.
        Save(new PlayerData { catIDList = Enumerable.Range(1, 10).ToList() });
        Start();
        Run("tap Canvas/Home/CollectionButton", "wait 1");
        Assert.True(gc.collection.completed.activeSelf);
    }

    [Fact]
    public void G12_OptionsAfterATwoSecondHold_MusicAndSoundAreSavedAndApplied()
    {
        Start();
        // A one-second hold must not open the options.
        Run("hold Canvas/Home/OptionButton 1", "wait 1");
        Assert.False(gc.option.gameObject.activeSelf);
        OpenOptions();
        Assert.True(gc.option.gameObject.activeSelf);

        Run("tap Canvas/Option/Dialog/Music", "tap Canvas/Option/Dialog/Sound");
        // Both taps turn a setting off, and both are saved as false.
        Assert.False(Saved().bgm || Saved().se);
        Assert.True(gc.GetComponent<AudioSource>().mute);
        string opened = Run("tap Canvas/Option/Dialog/Policy", "wait 1", "tap Canvas/Option/Dialog/Rate", "wait 1.5", "tap Canvas/Option/Dialog/Developer", "wait 1");
        // With sound off these taps print no sound, only the opened addresses.
        Assert.DoesNotContain("[sound]", opened);
        Assert.Contains("[browser] https://example.com/policy", opened);
        Assert.Contains("[browser] https://example.com/store", opened);
        Assert.Contains("[browser] https://example.com/developer", opened);
        // Rating hides the rate button and is saved.
        Assert.False(gc.option.rate.gameObject.activeSelf);
        Assert.True(Saved().rated);

        Run("tap Canvas/Option/Dialog/Close", "wait 1.5");
        Assert.False(gc.option.gameObject.activeSelf);
        Assert.True(gc.home.playButton.gameObject.activeSelf);
    }

    [Fact]
    public void G13_CreditsFromTheOptionsAndBack()
    {
        Start();
        OpenOptions();
        Run("tap Canvas/Option/Dialog/Credits", "wait 1.5");
        Assert.True(gc.credits.gameObject.activeSelf && !gc.option.gameObject.activeSelf);
        Run("tap Canvas/Credits/Back", "wait 1.5");
        Assert.True(gc.option.gameObject.activeSelf && !gc.credits.gameObject.activeSelf);
    }

    private string Answer()
    {
        // The question reads as two numbers around a sign, e.g. "3 + 4", whose parts 0 and 2 sum
        // to the answer "7".
        string[] sum = gc.option.calculatorLock.questionLabel.text.Split(' ');
        return (int.Parse(sum[0]) + int.Parse(sum[2])).ToString();
    }

    /// <summary>
    /// Taps one digit button per character, then OK, then waits a second.
    /// </summary>
    private string Type(string answer) => Run(answer.Select(d => "tap Canvas/Option/CalculatorLock/Digit" + d).Concat(new[] { "tap Canvas/Option/CalculatorLock/OK", "wait 1" }).ToArray());

    [Fact]
    public void G14_TheSumGateAndAnUnpaidPurchase()
    {
        Start();
        OpenOptions();
        Assert.Equal("$1.99", gc.option.priceLabel.text);
        Run("tap Canvas/Option/Dialog/Banner", "wait 1");
        string question = gc.option.calculatorLock.questionLabel.text;
        // Appending a digit makes the answer wrong, e.g. "71" for 7; a wrong answer gives a new
        // question and clears the typed one.
        Type(Answer() + "1");
        Assert.NotEqual(question, gc.option.calculatorLock.questionLabel.text);
        Assert.Equal("", gc.option.calculatorLock.answerLabel.text);
        Run("tap Canvas/Option/CalculatorLock/Cancel", "wait 1");
        Assert.False(gc.option.calculatorLock.gameObject.activeSelf);

        Run("tap Canvas/Option/Dialog/Banner", "wait 1");
        Assert.Contains("[popup] Purchase failed: Reason: PaymentDeclined [OK]", Type(Answer()));
        Assert.False(gc.GetPlayerData().purchased);
        // After the failed purchase the event system and the banner button are enabled again.
        Assert.True(gc.eventSystem.enabled);
        Assert.True(gc.option.banner.GetComponent<Button>().enabled);

        // Without network the purchase gives a different message.
        Application.internetReachability = NetworkReachability.NotReachable;
        Run("tap Canvas/Option/Dialog/Banner", "wait 1");
        Assert.Contains("[popup] Purchase failed: No network connection. [OK]", Type(Answer()));
    }

    [Fact]
    public void G14_APaidPurchaseTurnsTheBoosterOn_AStarEveryRound()
    {
        Start();
        OpenOptions();
        UnityEngine.Purchasing.UnityPurchasing.ApprovePurchasesForTest(true);
        Run("tap Canvas/Option/Dialog/Banner", "wait 1");
        Type(Answer());
        Assert.True(Saved().purchased);
        Assert.False(gc.option.banner.GetComponent<Button>().enabled);
        Assert.Equal("StarBoosterPurchased", gc.option.banner.sprite.name);
        Run("tap Canvas/Option/Dialog/Close", "wait 1.5");
        Play();
        Tap(Target.body);
        host.Wait(3);
        Tap(Target.body);
        host.Wait(1.5f);
        // With the booster each find adds a star, so two finds give two, where the plain game
        // gives one.
        Assert.Equal(2, gc.starCounter.GetNum());
    }

    [Fact]
    public void G15_RestoreAsksTheStoreOnIPhone_AndIsHiddenOnAndroid()
    {
        // On iPhone the restore button asks the store, which reports nothing to restore.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Start();
        OpenOptions();
        Assert.Contains("[store] restore: nothing to restore", Run("tap Canvas/Option/Dialog/Restore"));
        Application.platform = RuntimePlatform.Android;
        Start();
        Assert.False(gc.option.restoreButton.gameObject.activeSelf);
    }

    [Fact]
    public void G16_TheLeaderboardShowsWithTheIndicator_AndGetsTheScoreKeptWhileSignedOut()
    {
        Start();
        PlayGame(2);
        int best = gc.GetPlayerData().best;
        Run("tap Canvas/Result/Home", "wait 1");
        string board = Run("tap Canvas/Home/RankingButton");
        // The stub board keeps the best reported score, so it shows this two-game best.
        Assert.Contains("[leaderboard] YOUR_LEADERBOARD_ID: " + best, board);
        Assert.True(gc.home.indicator.gameObject.activeSelf);
        // The indicator is gone a second after the tap.
        Run("wait 1");
        Assert.False(gc.home.indicator.gameObject.activeSelf);
    }
}
