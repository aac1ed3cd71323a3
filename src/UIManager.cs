/*
 * Holds a static in-game flag that Awake sets and SetLevelComplete clears; SetLevelComplete then
 * raises its event with the serialized level number.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {
    public static UIManager instance;
    public static OnLevelCompleteSet onLevelCompleteSet;
    private static bool isGame;
    [Header(" Settings ")] [SerializeField] private int level;

    private void Awake() {
        instance = this;
        isGame = true;
    }

    public static bool IsGame() {
        return isGame;
    }

    public void SetLevelComplete() {
        isGame = false;
        onLevelCompleteSet?.Invoke(level);
    }

    public delegate void OnLevelCompleteSet(int level);
}
