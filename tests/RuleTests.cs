// Rules the game rests on, where a fault would hide: tiers, purchases and the skin counter.
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Theory]
    [InlineData(2, "VeryEasy")]
    [InlineData(3, "Easy")]
    [InlineData(5, "VC")]
    [InlineData(10, "VC2")]
    [InlineData(19, "Medium")]
    [InlineData(34, "Hard")]
    [InlineData(36, "VeryHard")]
    public void EachScoreGetsItsTierAndOneTurnInFiveIsRare(int score, string tier)
    {
        Random.InitState(score);
        int rare = 0;
        for (int i = 0; i < 1000; i++)
        {
            string drawn = GameDataManager.Instance.GetGateTypeForScore(score).ToString();
            if (drawn.StartsWith("Rare"))
            {
                rare++;
                Assert.Equal(score < 20 ? "RareMedium" : "RareHard", drawn);
            }
            else Assert.Equal(tier, drawn);
        }
        if (tier.EndsWith("Medium") || tier.EndsWith("Hard")) Assert.InRange(rare, 150, 250);
        else Assert.Equal(0, rare);
    }

    [Fact]
    public void MakePurchaseRefusesAShortBalanceAndAllowsAnEqualOne()
    {
        Play.ToMainMenu(("MySkullAmount", 10));
        SkullCounterScript counter = GameObject.FindGameObjectWithTag("SkullCounter").GetComponent<SkullCounterScript>();
        Assert.False(counter.MakePurchase(11));
        Assert.Equal(10, counter.GetSkullAmount());
        Assert.True(counter.MakePurchase(10));
        Assert.Equal("0", Play.Text("SkullLabel"));
    }

    [Theory]
    [InlineData(3, 1, "4/13", "150")]
    [InlineData(9, 0, "9/13", "400")]
    public void TheSkinCounterCountsOpenRegularAndOwnedSpecialSkins(int stored, int doubler, string label, string price)
    {
        Play.ToMainMenu(("SpikesUnlocked", stored), ("CoinDoubler", doubler));
        Assert.Equal(label, Play.Text("SkinCounterLabel"));
        Assert.Equal(price, Play.Text("BallPriceLabel"));
    }
}
