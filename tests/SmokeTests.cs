using UnityEngine;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void MainMenuOpens()
    {
        Play.ToMainMenu();
        Assert.Equal("1/13", Play.Text("SkinCounterLabel"));
    }
}
