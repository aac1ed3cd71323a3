/// <summary>
/// The phase GameManager reports, switched by ObjectRaycaster's basket events.
/// </summary>
public enum GameState {
    WaitingForBasket,
    MovingBasket,
    FillingBasket
}
