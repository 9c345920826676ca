// Loading and the menu: the carousel, starting a game, buying skins, unlock-all and the shop.
using System.IO;
using QUADETRA.POAIAP;
using QUADETRA.QUADETRANative;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static SpikeSwipeScript Centred()
    {
        return Host.Objects.Find(o => o.GetComponent<SpikeSwipeScript>() != null && Mathf.Abs(o.transform.position.x) < 1).GetComponent<SpikeSwipeScript>();
    }

    [Fact]
    public void LoadingCountsTheSessionEasesTheBarAndOpensTheMenuBehindAnInterstitial()
    {
        Play.Fresh();
        PlayerPrefs.SetFloat("SoundOn", 0.25f);
        Host.LoadScene("LoadingScene");
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("SessionNumber"));

        Host.Run(0.3f);
        Assert.InRange(Play.Find<RectTransform>("LoadingBar").sizeDelta.x, 1, 688);
        Host.Run(1);
        Assert.Equal("MainMenuScene", Host.Scene);
        Assert.True(AdsManager.Instance.AdIsShowing());

        Host.LoadScene("LoadingScene");
        Host.LoadScene("LoadingScene");
        Assert.Equal(2, PlayerPrefs.GetInt("SessionNumber"));
        Assert.Single(Host.Objects.FindAll(o => o.name == "BackgroundHelper"));
        Assert.Single(Host.Objects.FindAll(o => o.name == "Exit"));
    }

    [Fact]
    public void CarouselSnapsToADraggedSkinAndPlayStartsIt()
    {
        Play.ToMainMenu(("SpikesUnlocked", 3));
        Assert.Equal("SKIN 1", Centred().skinName);
        Assert.Equal("3/13", Play.Text("SkinCounterLabel"));
        Assert.Equal("150", Play.Text("BallPriceLabel"));

        Host.Drag(700, 550, 1100);
        Host.Run(0.5f);
        Assert.Equal("SKIN 2", Centred().skinName);
        Host.Drag(900, 100, 1100);
        Host.Run(0.5f);
        Assert.Equal("SKIN 4", Centred().skinName);
        Assert.True(Centred().isLocked);
        Host.Drag(550, 700, 1100);
        Host.Run(0.5f);

        Assert.True(Host.Press("Play"));
        Host.Frame();
        Assert.Equal("GameScene", Host.Scene);
        Assert.Equal(2, GameDataManager.Instance.startSkinIndex);
    }

    [Fact]
    public void StartingWithRevenantGivesASecondLifeItsMusicAndItsHead()
    {
        Play.ToMainMenu(("Revenant", 1), ("LastUsedSkinIndex", -3));
        Assert.Equal("REVENANT", Centred().skinName);
        Assert.True(Host.Press("Play"));
        Host.Frame();

        Assert.Equal("GameScene", Host.Scene);
        Assert.True(GameDataManager.Instance.secodLifeAvailable);
        Assert.Equal("music-REVENANT", GameObject.FindGameObjectWithTag("BackgroundHelper").GetComponent<AudioSource>().clip.name);
        Assert.Equal("head-REVENANT", Run.Runner.transform.Find("Head").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void TheRandomSlotStartsAnOpenSkinWithoutASecondLife()
    {
        Play.ToMainMenu(("LastUsedSkinIndex", -5));
        Assert.Equal("RANDOM", Centred().skinName);
        Assert.True(Host.Press("Play"));
        Host.Frame();

        Assert.Equal("GameScene", Host.Scene);
        Assert.Equal(0, GameDataManager.Instance.startSkinIndex);
        Assert.False(GameDataManager.Instance.secodLifeAvailable);
        Assert.Equal("music-1", GameObject.FindGameObjectWithTag("BackgroundHelper").GetComponent<AudioSource>().clip.name);

        // With every regular skin open, the last one is in the draw too: seed 8 draws the ninth of nine.
        Play.ToMainMenu(("LastUsedSkinIndex", -5), ("AllUnlocked", 1));
        Random.InitState(8);
        Assert.True(Host.Press("Play"));
        Assert.Equal(8, GameDataManager.Instance.startSkinIndex);
    }

    [Fact]
    public void BuyingTheNextSkinSpendsSkullsAndOpensIt()
    {
        string folder = Play.Fresh(("MySkullAmount", 500));
        Host.LoadScene("LoadingScene");
        Host.Run(2);
        Assert.Equal("SKIN 2", Centred().skinName);

        Assert.True(Host.Press("Sign"));
        Host.Frame();
        Assert.Equal("450", Play.Text("SkullLabel"));
        Assert.False(Centred().isLocked);
        Assert.Equal("100", Play.Text("BallPriceLabel"));
        Assert.Equal("2/13", Play.Text("SkinCounterLabel"));
        Assert.Contains("SpikesUnlocked\t2", File.ReadAllText(Path.Combine(folder, "prefs-backup.txt")));
    }

    [Fact]
    public void TooFewSkullsForTheNextSkinOpenTheShopAndSpendNothing()
    {
        Play.ToMainMenu(("MySkullAmount", 10), ("LastUsedSkinIndex", 1));
        Assert.True(Centred().isLocked);
        Assert.True(Host.Press("Play"));
        Host.Frame();

        Assert.True(Play.Active("Shop"));
        Assert.Equal("10", Play.Text("SkullLabel"));
        Assert.Equal(1, PlayerPrefs.GetInt("SpikesUnlocked", 1));
        Assert.True(Centred().isLocked);
    }

    [Fact]
    public void ASpecialSkinOpensOnlyWhenTheStoreSaysPaid()
    {
        string folder = Play.Fresh(("LastUsedSkinIndex", -1));
        Host.LoadScene("LoadingScene");
        Host.Run(2);
        Assert.Equal("COIN DOUBLER", Centred().skinName);

        Assert.True(Host.Press("Play"));
        Assert.Equal(0, PlayerPrefs.GetInt("CoinDoubler"));
        Assert.False(Play.Active("PleaseWait"));

        IAP.SetPaidForTest(IAPProductEnum.DiamondDoubler);
        Assert.True(Host.Press("Play"));
        Assert.Equal(1, PlayerPrefs.GetInt("CoinDoubler"));
        Assert.Equal("100", Play.Text("SkullLabel"));
        Assert.Contains("CoinDoubler\t1", File.ReadAllText(Path.Combine(folder, "prefs-backup.txt")));
        Assert.Equal("COIN DOUBLER", Centred().GetComponentInChildren<Text>().text);
        Assert.Equal("2/13", Play.Text("SkinCounterLabel"));

        Assert.True(Host.Press("Play"));
        Host.Frame();
        Assert.Equal("GameScene", Host.Scene);
    }

    [Fact]
    public void OfflineASpecialSkinShowsTheNoConnectionDialog()
    {
        Play.ToMainMenu(("LastUsedSkinIndex", -2));
        Application.internetReachability = NetworkReachability.NotReachable;
        IAP.SetPaidForTest(IAPProductEnum.RemoveAds);
        Assert.True(Host.Press("Play"));

        DialogManager dialog = Object.FindObjectOfType<DialogManager>();
        Assert.True(dialog.IsOpen);
        Assert.Equal("No connection", dialog.title);
        Assert.False(QUADETRA.QUADETRACockpit.Cockpit.AdsFree);
        Assert.False(Play.Active("PleaseWait"));
    }

    [Fact]
    public void UnlockAllOpensEverySkinWhenPaid()
    {
        Play.ToMainMenu(("SessionNumber", 1), ("SpikesUnlocked", 3));
        Host.Frame();
        Assert.True(Play.Active("UnlockAll"));

        IAP.SetPaidForTest(IAPProductEnum.UnlockAll);
        Assert.True(Host.Press("UnlockAll"));
        Assert.False(Play.Active("UnlockAll"));
        Assert.Equal("13/13", Play.Text("SkinCounterLabel"));
        Assert.True(QUADETRA.QUADETRACockpit.Cockpit.AdsFree);
        Assert.DoesNotContain(Host.Objects, o => o.GetComponent<SpikeSwipeScript>() != null && o.GetComponent<SpikeSwipeScript>().isLocked);
    }

    [Theory]
    [InlineData(0, 1, 0, false)]
    [InlineData(1, 1, 0, false)]
    [InlineData(1, 2, 0, true)]
    [InlineData(1, 1, 1, true)]
    public void UnlockAllShowsFromTheSecondSessionOnceSomethingIsOwned(int sessionsBefore, int skinsOpen, int revenant, bool shown)
    {
        Play.ToMainMenu(("SessionNumber", sessionsBefore), ("SpikesUnlocked", skinsOpen), ("Revenant", revenant));
        Host.Frame();
        Assert.Equal(shown, Play.Active("UnlockAll"));
    }

    [Fact]
    public void UnlockAllStaysHiddenWhenEverythingIsOpen()
    {
        Play.ToMainMenu(("SessionNumber", 2), ("SpikesUnlocked", 9), ("CoinDoubler", 1), ("Revenant", 1), ("ImRich", 1), ("AdsFree", 1));
        Host.Frame();
        Assert.False(Play.Active("UnlockAll"));
        Assert.Equal("13/13", Play.Text("SkinCounterLabel"));
    }

    [Fact]
    public void TheShopBlocksTheCarouselWhileOpenAndClosesBack()
    {
        Play.ToMainMenu(("SpikesUnlocked", 3));
        Assert.True(Host.Press("ShopButton"));
        Assert.True(Play.Active("Shop"));
        Assert.Equal(Color.white, Play.Find<Text>("SkullLabel").color);
        Host.Drag(700, 550, 1100);
        Host.Run(0.5f);
        Assert.Equal("SKIN 1", Centred().skinName);

        Assert.True(Host.Press("Close"));
        Assert.False(Play.Active("Shop"));
        Assert.True(Play.Active("ShopButton"));
        Assert.Equal(Color.black, Play.Find<Text>("SkullLabel").color);
        Host.Drag(700, 550, 1100);
        Host.Run(0.5f);
        Assert.Equal("SKIN 2", Centred().skinName);
    }

    [Fact]
    public void ASkullPackIsCreditedSavedAndBackedUpOnlyWhenPaid()
    {
        string folder = Play.Fresh();
        Host.LoadScene("LoadingScene");
        Host.Run(2);
        Host.Press("ShopButton");
        Assert.True(Host.Press("Buy"));
        Assert.Equal("0", Play.Text("SkullLabel"));

        IAP.SetPaidForTest(IAPProductEnum.SkullPack);
        Assert.True(Host.Press("Buy"));
        Assert.Equal("1000", Play.Text("SkullLabel"));
        Assert.Contains("MySkullAmount\t1000", File.ReadAllText(Path.Combine(folder, "prefs.txt")));
        Assert.Contains("MySkullAmount\t1000", File.ReadAllText(Path.Combine(folder, "prefs-backup.txt")));
    }

    [Fact]
    public void RestoringPurchasesOpensTheOwnedSpecialSkins()
    {
        Play.ToMainMenu(("LastUsedSkinIndex", -3));
        Host.Press("ShopButton");
        Assert.True(Host.Press("Restore"));
        Assert.True(Centred().isLocked);

        IAP.SetPaidForTest(IAPProductEnum.Revenant);
        IAP.SetPaidForTest(IAPProductEnum.SkullPack);
        Assert.True(Host.Press("Restore"));
        Assert.Equal(1, PlayerPrefs.GetInt("Revenant"));
        Assert.False(Centred().isLocked);
        Assert.Equal("2/13", Play.Text("SkinCounterLabel"));
        Assert.Equal("0", Play.Text("SkullLabel"));

        // Owned unlock-all restores all that its purchase gives.
        IAP.SetPaidForTest(IAPProductEnum.UnlockAll);
        Assert.True(Host.Press("Restore"));
        Assert.Equal("13/13", Play.Text("SkinCounterLabel"));
        Assert.Equal(1, PlayerPrefs.GetInt("ImRich"));
        Assert.True(QUADETRA.QUADETRACockpit.Cockpit.AdsFree);
    }
}
