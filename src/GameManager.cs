/*
 * Keeps one GameState that follows three ObjectRaycaster basket events: starting to move, prepared
 * for filling and back on the shelf. The button callbacks only forward to static delegates that
 * other code subscribes to. The newest instance becomes the static instance in Awake.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager instance;
    public static OnValidateBasketButtonClicked onValidateBasketButtonClicked;
    public static OnRemovePlaceableObjectButtonClicked onRemovePlaceableObjectButtonClicked;
    /// <summary>
    /// Each Load makes a new manager, so the state restarts at WaitingForBasket.
    /// </summary>
    private GameState gameState = GameState.WaitingForBasket;

    private void Awake() {
        instance = this;
        ObjectRaycaster.onBasketStartedMoving += BasketStartedMovingCallback;
        ObjectRaycaster.onBasketPreparedForFilling += BasketPreparedForFillingCallback;
        ObjectRaycaster.onBasketBackOnShelf += BasketBackOnShelfCallback;
    }

    /// <summary>
    /// The events are static and outlive this object, so without this step a reloaded scene would
    /// still call the old instance.
    /// </summary>
    private void OnDestroy() {
        ObjectRaycaster.onBasketStartedMoving -= BasketStartedMovingCallback;
        ObjectRaycaster.onBasketPreparedForFilling -= BasketPreparedForFillingCallback;
        ObjectRaycaster.onBasketBackOnShelf -= BasketBackOnShelfCallback;
    }

    public GameState GetGameState() {
        return gameState;
    }

    public void ValidateBasketButtonCallback() {
        onValidateBasketButtonClicked?.Invoke();
    }

    public void RemovePlaceableObjectButtonCallback() {
        onRemovePlaceableObjectButtonClicked?.Invoke();
    }

    private void BasketStartedMovingCallback() {
        gameState = GameState.MovingBasket;
    }

    private void BasketPreparedForFillingCallback() {
        gameState = GameState.FillingBasket;
    }

    private void BasketBackOnShelfCallback() {
        gameState = GameState.WaitingForBasket;
    }

    public delegate void OnValidateBasketButtonClicked();

    public delegate void OnRemovePlaceableObjectButtonClicked();
}
