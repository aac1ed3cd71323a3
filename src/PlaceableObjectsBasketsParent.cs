/*
 * Selects a source basket on each new mouse press while the game runs. It raycasts its layer mask,
 * deselects the old basket and announces the new one. After each item is set, it checks its direct
 * child baskets and completes the level once none reports completion above zero.
 */
using UnityEngine;

public class PlaceableObjectsBasketsParent : MonoBehaviour {
    public static OnPlaceableObjectsBasketSelected onPlaceableObjectsBasketSelected;
    [Header(" Settings ")] [SerializeField] private LayerMask placeableObjectsBasketsMask;
    private PlaceableObjectsBasket currentPlaceableObjectsBasket;

    private void Awake() {
        ObjectRaycaster.onPlaceableObjectSet += PlaceableObjectSetCallback;
    }

    private void OnDestroy() {
        ObjectRaycaster.onPlaceableObjectSet -= PlaceableObjectSetCallback;
    }

    private void Update() {
        if (!UIManager.IsGame() || !Input.GetMouseButtonDown(0)) return;

        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f, placeableObjectsBasketsMask);
        // A miss leaves the current selection as it is.
        if (hit.collider == null) return;

        if (currentPlaceableObjectsBasket != null) currentPlaceableObjectsBasket.Deselect();
        currentPlaceableObjectsBasket = hit.collider.GetComponent<PlaceableObjectsBasket>();
        currentPlaceableObjectsBasket.Select();
        onPlaceableObjectsBasketSelected?.Invoke(currentPlaceableObjectsBasket);
    }

    private void PlaceableObjectSetCallback() {
        // One child above zero stops the check, and every child must carry a
        // PlaceableObjectsBasket.
        for (var i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).GetComponent<PlaceableObjectsBasket>().GetCompletionPercent() > 0) return;

        UIManager.instance.SetLevelComplete();
    }

    public delegate void OnPlaceableObjectsBasketSelected(PlaceableObjectsBasket placeableObjectsBasket);
}
