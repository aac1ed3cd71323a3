/*
 * Plays the example level through Level's presses and buttons, then checks positions, states,
 * materials and completion. xUnit makes a new instance for each test, so the constructor reloads
 * the scene every time. Screen points land on world x, z: (-4, 6) is Basket 1, (4, 6) is Basket 2,
 * (-4, -6) and (4, -6) are the sources, and points near (0, 0) are the cells of the basket in use.
 */
using UnityEngine;
using Xunit;

// One class: the tests share the stand-in's static scene, so they run one at a time.
public class GameTests {
    public GameTests() {
        Level.Load();
    }

    private static void AssertAt(Vector3 expected, Transform transform) {
        // Comparing one-decimal strings hides float error below 0.05.
        Assert.Equal(expected.ToString(), transform.position.ToString());
    }

    private static void ChooseBasketAndSource() {
        Level.Press(-4, 6);
        Level.Press(-4, -6);
    }

    private static string PlasticMaterial(Basket basket) {
        return basket.transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].name;
    }

    [Fact]
    public void LoadingWaitsForABasketInGameAndFilling() {
        // Load runs again after subscribing because the constructor's load came before the
        // listener existed. Removing the listener afterwards stops it firing in later tests.
        var filling = false;
        ObjectRaycaster.OnFillingStateSet listener = () => filling = true;
        ObjectRaycaster.onFillingStateSet += listener;
        Level.Load();
        ObjectRaycaster.onFillingStateSet -= listener;
        Assert.True(filling);
        Assert.True(UIManager.IsGame());
        Assert.Equal(GameState.WaitingForBasket, GameManager.instance.GetGameState());
    }

    [Fact]
    public void ChoosingABasketBringsItOpaqueToTheInUsePoseOncePerPress() {
        // The second point is still part of one press, so Basket 2 is not chosen.
        Level.Press(-4, 6, 4, 6);
        AssertAt(new Vector3(0, 0, 0), Level.baskets[0].transform);
        AssertAt(new Vector3(4, 0, 6), Level.baskets[1].transform);
        Assert.Equal("opaque", PlasticMaterial(Level.baskets[0]));
        Assert.Equal(GameState.FillingBasket, GameManager.instance.GetGameState());
    }

    [Fact]
    public void ChoosingASourceBasketTiltsItAndThePreviousOneBack() {
        Level.Press(-4, -6);
        Level.Press(4, -6);
        // The tilts are checked as signed degrees, the way this eulerAngles returns them.
        Assert.Equal(-10, Level.sourceBaskets[0].transform.localEulerAngles.x, 3);
        Assert.Equal(-30, Level.sourceBaskets[1].transform.localEulerAngles.x, 3);
    }

    [Fact]
    public void PlacingSetsOneItemACellAPressStackedOnThePressedCell() {
        ChooseBasketAndSource();
        // Two points over the same cell in one press set only one item; the next press sets the
        // next item.
        Level.Press(1, 0, 1, 0);
        Assert.False(Level.items[1].IsSet());
        Level.Press(1, 0);
        // Items on cell (1, 0) stack: the first sits at y 0 and the second at y 1.
        AssertAt(new Vector3(1, 0, 0), Level.items[0].transform);
        AssertAt(new Vector3(1, 1, 0), Level.items[1].transform);
        Assert.Equal(1 / 3f, Level.sourceBaskets[0].GetCompletionPercent(), 3);
    }

    [Fact]
    public void RemovingModeShakesItemsRemovesOneACellAPressAndFillingStandsThemUpright() {
        ChooseBasketAndSource();
        Level.Press(1, 0);
        Level.Press(1, 0);
        Level.ClickRemove();
        Assert.NotEqual(0, Level.items[0].transform.localEulerAngles.z);
        Level.Press(1, 0, 1, 0);
        Assert.False(Level.items[1].IsSet());
        Assert.Equal(2 / 3f, Level.sourceBaskets[0].GetCompletionPercent(), 3);
        Assert.Equal(1, Level.items[0].GetAssociatedGridElement().heightValue);
        Level.ClickRemove();
        Assert.Equal(0, Level.items[0].transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void ValidatingPutsTheBasketBackOnItsShelfWithItsItems() {
        ChooseBasketAndSource();
        Level.Press(1, 0);
        Level.ClickValidate();
        AssertAt(new Vector3(-4, 0, 6), Level.baskets[0].transform);
        // The item keeps its offset: (1, 0, 0) from the basket at the origin becomes (-3, 0, 6)
        // once the basket is back on its shelf.
        AssertAt(new Vector3(-3, 0, 6), Level.items[0].transform);
        Assert.Equal("transparent", PlasticMaterial(Level.baskets[0]));
        Assert.Equal(GameState.WaitingForBasket, GameManager.instance.GetGameState());
    }

    [Fact]
    public void SettingTheLastItemCompletesTheLevelAndEndsInput() {
        var completedLevel = 0;
        UIManager.OnLevelCompleteSet listener = level => completedLevel = level;
        UIManager.onLevelCompleteSet += listener;
        ChooseBasketAndSource();
        // Three cells in one press set all three Source 1 items.
        Level.Press(-1, -1, 1, -1, -1, 1);
        Level.Press(4, -6);
        // Two more cells take both Source 2 items, and setting the last one completes the level.
        Level.Press(0, 0, 1, 1);
        UIManager.onLevelCompleteSet -= listener;
        Assert.Equal(1, completedLevel);
        Assert.False(UIManager.IsGame());
        AssertAt(new Vector3(-4, 0, 6), Level.baskets[0].transform);
        Assert.All(Level.sourceBaskets, sourceBasket => Assert.Equal(0, sourceBasket.GetCompletionPercent()));
        // After completion, pressing Basket 2 leaves it on its shelf.
        Level.Press(4, 6);
        AssertAt(new Vector3(4, 0, 6), Level.baskets[1].transform);
    }

    [Fact]
    public void PlacingIsRefusedPastTheEdgeOnOverlapAndPastTheMaxHeight() {
        Level.Press(-4, 6);
        Level.Press(4, -6);
        // Item 3, the 2x1x1 one, is refused at the edge cell x 1.
        Level.Press(1, 0);
        Assert.False(Level.items[3].IsSet());
        Level.Press(0, 0);
        Level.Press(-4, -6);
        Level.Press(-1, 0);
        Assert.False(Level.items[0].IsSet());
        Level.Press(1, 1);
        Level.Press(1, 1);
        // A third item on one cell would pass the max height of 2, so it is refused.
        Level.Press(1, 1);
        Assert.False(Level.items[2].IsSet());
    }

    [Fact]
    public void PlacingNeedsASourceBasketAndChoosingOneInRemovingModeReturnsToFilling() {
        Level.Press(-4, 6);
        // With no source basket chosen, the press places nothing.
        Level.Press(0, 0);
        Assert.DoesNotContain(Level.items, item => item.IsSet());
        Level.ClickRemove();
        Level.Press(-4, -6);
        Level.Press(0, 0);
        Assert.True(Level.items[0].IsSet());
    }
}
