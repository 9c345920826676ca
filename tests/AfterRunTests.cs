// After the run: the game-over banner, the rewarded video, prefs backup, letter spacing, the
// invite share and the buttons' disappear animation.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AfterRunTests
{
    static void GameOverScene(bool highScore, params (string key, int value)[] prefs)
    {
        Play.ToMainMenu(prefs);
        GameDataManager.Instance.highScoreReached = highScore;
        Host.LoadScene("GameOverScene");
        Host.Frame();
    }

    static string Banner()
    {
        return string.Join(",", new[] { "Share", "Video", "MoreGames" }.Where(Play.Active));
    }

    [Fact]
    public void ANewHighScoreShowsShareAndShareStartsTheInvite()
    {
        Play.ToRun();
        Run.Gates(1);
        Assert.True(Run.Until(() => Host.Scene == "GameOverScene", 6));
        Host.Frame();
        Assert.Equal("Share", Banner());
        Assert.Equal("Appear", Play.Find<Animator>("Banner").triggers.Last());

        int started = AndroidJavaClass.currentActivity.calls.Count;
        Assert.True(Host.Press("Share"));
        Assert.Equal(started + 1, AndroidJavaClass.currentActivity.calls.Count);
    }

    [Theory]
    [InlineData(0, true, "", 1)]
    [InlineData(2, true, "Video", 0)]
    [InlineData(2, false, "MoreGames", 2)]
    public void EveryThirdGameOffersAVideoWhenOneIsReady(int gamesPlayed, bool videoReady, string shown, int gamesAfter)
    {
        Play.ToMainMenu(("GamesPlayed", gamesPlayed));
        AdsManager.Instance.rewardedVideoReady = videoReady;
        GameDataManager.Instance.highScoreReached = false;
        Host.LoadScene("GameOverScene");
        Host.Frame();
        Assert.Equal(shown, Banner());
        Assert.Equal(gamesAfter, PlayerPrefs.GetInt("GamesPlayed"));
    }

    [Fact]
    public void TheVideoHidesTheBannerAndCreditsTheRewardOfTheUnlockedSkins()
    {
        GameOverScene(false, ("GamesPlayed", 2), ("SpikesUnlocked", 4), ("MySkullAmount", 5));
        Assert.Equal("40", Play.Text("VideoValue"));
        Assert.Equal("video-gold", Play.Find<Image>("Video").sprite.name);

        Assert.True(Host.Press("Video"));
        Assert.Equal("Disappear", Play.Find<Animator>("Banner").triggers.Last());
        Assert.True(AdsManager.Instance.AdIsShowing());
        Assert.Equal("5", Play.Text("SkullLabel"));
        Host.Run(1.1f);
        Assert.Equal("45", Play.Text("SkullLabel"));
    }

    [Theory]
    [InlineData(1, "", "video", 10)]
    [InlineData(2, "20", "video", 20)]
    public void TheVideoRewardFollowsTheLastValueBelowTheUnlockedSkins(int skinsOpen, string label, string sprite, int reward)
    {
        GameOverScene(false, ("GamesPlayed", 2), ("SpikesUnlocked", skinsOpen));
        Assert.Equal(label, Play.Text("VideoValue"));
        Assert.Equal(sprite, Play.Find<Image>("Video").sprite.name);
        Host.Press("Video");
        Host.Run(1.1f);
        Assert.Equal(reward.ToString(), Play.Text("SkullLabel"));
    }

    [Fact]
    public void RestoringTheBackupBringsBackTheListedKeysAndRefreshesTheMenu()
    {
        Play.ToMainMenu(("MySkullAmount", 70), ("SpikesUnlocked", 3), ("GamesPlayed", 1));
        MyPrefsBackup.Backup();
        PlayerPrefs.SetInt("MySkullAmount", 0);
        PlayerPrefs.SetInt("SpikesUnlocked", 1);
        PlayerPrefs.SetInt("Revenant", 1);
        PlayerPrefs.SetInt("GamesPlayed", 2);

        MyPrefsBackup.Restore();
        Assert.Equal(70, PlayerPrefs.GetInt("MySkullAmount"));
        Assert.Equal(3, PlayerPrefs.GetInt("SpikesUnlocked"));
        Assert.Equal(2, PlayerPrefs.GetInt("GamesPlayed"));
        Assert.Equal(1, PlayerPrefs.GetInt("Revenant"));
        Assert.Equal("70", Play.Text("SkullLabel"));
        Assert.Equal("4/13", Play.Text("SkinCounterLabel"));
        Assert.Equal("150", Play.Text("BallPriceLabel"));
    }

    static Text Spaced(TextAnchor alignment, float spacing, string content)
    {
        GameObject go = new GameObject("Spaced");
        Text text = go.AddComponent<Text>();
        text.fontSize = 40;
        text.alignment = alignment;
        go.AddComponent<LetterSpacing>().spacing = spacing;
        text.text = content;
        return text;
    }

    [Theory]
    [InlineData(TextAnchor.UpperLeft, 0f)]
    [InlineData(TextAnchor.MiddleCenter, 0.5f)]
    [InlineData(TextAnchor.LowerRight, 1f)]
    public void LetterSpacingMovesEachGlyphByItsShareOfTheLine(TextAnchor alignment, float share)
    {
        Play.Fresh();
        List<UIVertex> verts = Spaced(alignment, 10, "abc\nde").vertices;
        int[] lineLengths = { 3, 2 };
        int glyph = 0;
        for (int line = 0; line < 2; line++)
        {
            for (int j = 0; j < lineLengths[line]; j++, glyph++)
            {
                float expected = j * 40 + 4 * j - (lineLengths[line] - 1) * 4 * share;
                for (int v = 0; v < 6; v++) Assert.Equal(expected + (v >= 2 && v <= 4 ? 40 : 0), verts[glyph * 6 + v].position.x, 3);
            }
            glyph++;
        }
        Assert.Equal(3 * 40, verts[3 * 6].position.x);
    }

    [Fact]
    public void LetterSpacingStopsWhenTheStreamIsShorterThanTheText()
    {
        Play.Fresh();
        Text text = Spaced(TextAnchor.UpperLeft, 0, "abcd");
        List<UIVertex> verts = text.vertices.Take(13).ToList();
        text.GetComponent<LetterSpacing>().spacing = 10;
        text.GetComponent<LetterSpacing>().ModifyVertices(verts);
        Assert.Equal(44, verts[6].position.x);
        Assert.Equal(80, verts[12].position.x);
        Assert.Equal(0, text.vertices[0].position.x);
        Assert.Equal(44, text.vertices[6].position.x);
        Assert.Equal(132, text.vertices[18].position.x);
    }

    [Fact]
    public void TheInviteStartsASendIntentWithTheTextAndTheLink()
    {
        SpikeProductUtils.ShowInviteView("text");
        KeyValuePair<string, object[]> started = AndroidJavaClass.currentActivity.calls.Last();
        Assert.Equal("startActivity", started.Key);
        AndroidJavaObject intent = (AndroidJavaObject)started.Value[0];
        Assert.Equal("android.content.Intent", intent.className);
        Assert.Equal(new[] { "setAction", "setType", "putExtra" }, intent.calls.Select(c => c.Key));
        Assert.Equal(new object[] { "android.content.Intent.ACTION_SEND" }, intent.calls[0].Value);
        Assert.Equal(new object[] { "text/plain" }, intent.calls[1].Value);
        Assert.Equal(new object[] { "android.content.Intent.EXTRA_TEXT", "text\nhttp://shortlink.example/invite" }, intent.calls[2].Value);
    }

    [Fact]
    public void TheDisappearAnimationIsRelayedToItsListener()
    {
        Play.Fresh();
        ButtonAnimationScript buttons = new GameObject("Buttons").AddComponent<ButtonAnimationScript>();
        buttons.ButtonsDissapeared();
        int heard = 0;
        System.Action listener = () => heard++;
        ButtonAnimationScript.ButtonsDisappearAnimationFinishedEvent += listener;
        buttons.ButtonsDissapeared();
        ButtonAnimationScript.ButtonsDisappearAnimationFinishedEvent -= listener;
        Assert.Equal(1, heard);
    }
}
