/*
 * Checks that each call recording collected resources adds them to the saved PlayerPrefs totals,
 * and that a menu info display built afterwards shows those totals.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WalletTests : EngineTest
{
    // J61: the old PlayerPrefs wallet adds the collected resources and the menu display shows the saved totals.
    [Fact]
    public void CollectedResourcesAddToTheSavedWalletAndTheDisplayShowsThem()
    {
        // Money starts at 100, so the expected 200 shows recording adds to the saved value.
        PlayerPrefs.SetInt("Money", 100);
        var manager = new GameObject("ResourceManager").AddComponent<ResourceManager>();
        manager.collectedMoney = 50;
        manager.collectedDiamonds = 3;
        manager.collectedEnergy = 2;
        manager.RecordCollectedResources();
        // Two calls: 100 + 50 + 50 = 200 money, 3 + 3 = 6 diamonds, 2 + 2 = 4 energy.
        manager.RecordCollectedResources();

        var display = new GameObject("Info", typeof(RectTransform));
        var info = SceneBuilding.Build<MainMenuInfoDisplay>(display);

        Assert.Equal("200", info.MoneyDisplay.text);
        Assert.Equal("6", info.DiamondsDisplay.text);
        Assert.Equal("4", info.EnergyDisplay.text);
        // Score is never set here, so it is expected as 0.
        Assert.Equal("0", info.ScoreDisplay.text);
    }
}
