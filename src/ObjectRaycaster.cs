/*
 * Turns mouse input into three actions while the game screen is active: choosing a shelf basket,
 * filling the chosen basket, and taking items back out of it. Two switches pick the action. The
 * local placingState (Filling or Removing) flips on the remove button, and GameManager's game
 * state (WaitingForBasket or FillingBasket) is read each frame. The usedGridElements list is
 * emptied on each mouse press and limits a drag to one change per grid cell. The static events
 * report basket moves and placements to other listeners.
 */
using System.Collections.Generic;
using ElvoDex;
using NaughtyAttributes;
using UnityEngine;

public class ObjectRaycaster : MonoBehaviour {
    public static OnBasketBackOnShelf onBasketBackOnShelf;
    public static OnBasketPreparedForFilling onBasketPreparedForFilling;
    public static OnBasketStartedMoving onBasketStartedMoving;
    public static OnFillingStateSet onFillingStateSet;
    public static OnPlaceableObjectRemoved onPlaceableObjectRemoved;
    public static OnPlaceableObjectSet onPlaceableObjectSet;
    public static OnRemovingStateSet onRemovingStateSet;
    /// <summary>
    /// Physics layer that the basket-choosing and placing raycasts test against.
    /// </summary>
    [Header(" Settings ")] [SerializeField] private LayerMask basketMask;
    /// <summary>
    /// Layer tested only by the removing raycast, so it hits placed items rather than the basket.
    /// </summary>
    [SerializeField] private LayerMask placeableObjectsMask;
    private PlacingState placingState;
    private Camera mainCamera;

    [Header(" Basket Related ")] [SerializeField]
    private Transform basketInUseTargetTransform;

    /// <summary>
    /// Set by a click while waiting for a basket. It is cleared only when the return-to-shelf tween
    /// finishes, so it stays valid while that tween runs.
    /// </summary>
    private Basket currentBasket;

    [Header(" Placeable Objects Basket Related ")]
    private PlaceableObjectsBasket currentPlaceableObjectsBasket;

    [Header(" Rendering ")] [SerializeField]
    private Material basketHandlesMaterial;

    [SerializeField] private Material transparentPlasticMaterial;
    [SerializeField] private Material opaquePlasticMaterial;
    /// <summary>
    /// Every subscription here is undone in OnDestroy, so a destroyed raycaster leaves no handlers
    /// on the static events.
    /// </summary>
    private void Awake() {
        GameManager.onValidateBasketButtonClicked += SetCurrentBasketBackOnShelf;
        GameManager.onRemovePlaceableObjectButtonClicked += SwitchPlacingState;
        PlaceableObjectsBasketsParent.onPlaceableObjectsBasketSelected += PlaceableObjectsBasketSelectedCallback;
        UIManager.onLevelCompleteSet += SetCurrentBasketBackOnShelf;
    }

    private void OnDestroy() {
        GameManager.onValidateBasketButtonClicked -= SetCurrentBasketBackOnShelf;
        GameManager.onRemovePlaceableObjectButtonClicked -= SwitchPlacingState;
        PlaceableObjectsBasketsParent.onPlaceableObjectsBasketSelected -= PlaceableObjectsBasketSelectedCallback;
        UIManager.onLevelCompleteSet -= SetCurrentBasketBackOnShelf;
    }

    private void Start() {
        mainCamera = Camera.main;
        // Firing onFillingStateSet here lets listeners start in filling mode.
        SetFillingState();
    }

    private void Update() {
        if (!UIManager.IsGame()) return;

        ManageState();
    }

    private void SwitchPlacingState() {
        if (placingState == PlacingState.Filling)
            SetRemovingState();
        else
            SetFillingState();
    }

    private void SetFillingState() {
        placingState = PlacingState.Filling;
        onFillingStateSet?.Invoke();
        if (currentBasket != null) currentBasket.StopShakingObjects();
    }

    private void SetRemovingState() {
        placingState = PlacingState.Removing;
        onRemovingStateSet?.Invoke();
        if (currentBasket != null) currentBasket.StartShakingObjects();
    }

    private void ManageState() {
        switch (placingState) {
            case PlacingState.Filling:
                ManageFillingState();
                break;
            case PlacingState.Removing:
                ManageRemovingState();
                break;
        }
    }

    private void ManageRaycasting() {
        switch (GameManager.instance.GetGameState()) {
            case GameState.WaitingForBasket:
                ManageChooseBasketRaycasting();
                break;
            case GameState.FillingBasket:
                ManageFillingRaycasting();
                break;
        }
    }

    private void ManageFillingState() {
        ManageRaycasting();
    }

    private void ManageRemovingState() {
        // Removing only works once a basket is being filled. While the game waits for a basket,
        // removing mode ignores input.
        if (GameManager.instance.GetGameState() == GameState.FillingBasket) ManageRemovingRaycasting();
    }

    private void ManageRemovingRaycasting() {
        // Clearing on the press, not while the button is held, means one drag can empty each grid
        // cell at most once.
        if (Input.GetMouseButtonDown(0)) usedGridElements.Clear();

        if (Input.GetMouseButton(0)) TryRemovingObject();
    }

    private void ManageChooseBasketRaycasting() {
        if (Input.GetMouseButton(0)) TrySelectingBasket();
    }

    private void TrySelectingBasket() {
        RaycastHit hit;
        // The ray is 100 units long. If nothing on basketMask is hit, the out struct keeps a null
        // collider, which the next line checks.
        Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100f, basketMask);
        if (hit.collider == null) return;

        currentBasket = hit.collider.GetComponent<Basket>();
        currentBasket.Select();

        // The child's renderer has two material slots, plastic then handles, so the array order
        // must match its submeshes.
        currentBasket.transform.GetChild(0).GetComponent<MeshRenderer>().materials =
            new[] { opaquePlasticMaterial, basketHandlesMaterial };
        Debug.Log("Basket mat set to opaque");

        PrepareBasketForFilling();
    }

    private void PrepareBasketForFilling() {
        var duration = 0.3f;
        // Cancelling first stops an earlier move or rotate tween on the same object from fighting
        // these two.
        LeanTween.cancel(currentBasket.gameObject);
        LeanTween.move(currentBasket.gameObject, basketInUseTargetTransform.position, duration);
        LeanTween.rotate(currentBasket.gameObject, basketInUseTargetTransform.localEulerAngles, duration)
            .setOnComplete(BasketReadyForFilling);

        onBasketStartedMoving?.Invoke();
    }

    /// <summary>
    /// Matches the onLevelCompleteSet signature. The level number is ignored.
    /// </summary>
    private void SetCurrentBasketBackOnShelf(int level) {
        SetCurrentBasketBackOnShelf();
    }

    private void SetCurrentBasketBackOnShelf() {
        // The mode is reset to filling even when no basket is out, so removing mode never outlives
        // the basket.
        SetFillingState();
        if (currentBasket == null) return;

        var duration = 0.3f;
        currentBasket.transform.GetChild(0).GetComponent<MeshRenderer>().materials =
            new[] { transparentPlasticMaterial, basketHandlesMaterial };
        Debug.Log("Basket mat set to transparent");
        LeanTween.cancel(currentBasket.gameObject);
        LeanTween.move(currentBasket.gameObject, currentBasket.GetInitialPosition(), duration);
        LeanTween.rotate(currentBasket.gameObject, currentBasket.GetInitialRotation().eulerAngles, duration)
            .setOnComplete(BasketBackOnShelf);

        onBasketStartedMoving?.Invoke();
    }

    private void BasketBackOnShelf() {
        onBasketBackOnShelf?.Invoke();
        currentBasket.Unselect();
        currentBasket = null;
    }

    private void BasketReadyForFilling() {
        onBasketPreparedForFilling?.Invoke();
    }

    private void ManageFillingRaycasting() {
        // Same per-press reset as removing, so holding the button over one cell places only one
        // object there.
        if (Input.GetMouseButtonDown(0)) usedGridElements.Clear();

        if (Input.GetMouseButton(0)) TryPlacingObject();
    }

    private void PlaceableObjectsBasketSelectedCallback(PlaceableObjectsBasket placeableObjectsBasket) {
        currentPlaceableObjectsBasket = placeableObjectsBasket;

        // Choosing a new source basket always returns to filling mode, even if removing was
        // active.
        SetFillingState();
    }

    private void TryPlacingObject() {
        if (currentPlaceableObjectsBasket == null) return;
        var placeableObject = currentPlaceableObjectsBasket.GetPlaceableObject();
        if (placeableObject == null) {
            Debug.Log("All the objects of this basket are set" + "这个篮子里的所有东西都装好了");
            return;
        }

        RaycastHit hit;
        Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 100f, basketMask);
        if (hit.collider == null) return;

        // Snaps the hit point to the basket's nearest grid cell, which is where the object will
        // go.
        var closestGridElement = currentBasket.GetClosestGridElement(hit.point);
        if (usedGridElements.Contains(closestGridElement)) return;

        // Stacking limit. For example, a cell at height 2 can take an object of height 1 when the
        // max is 3, because 3 is not greater than 3. An object of height 2 would be refused.
        if (closestGridElement.heightValue + placeableObject.GetHeight() > currentBasket.GetMaxHeight()) return;

        // Basket extents are the width and height values multiplied by GetSize, and the checks
        // below compare them in the basket's local x and z.
        var basketWidth = currentBasket.GetWidth() * currentBasket.GetSize();
        var basketHeight = currentBasket.GetHeight() * currentBasket.GetSize();

        // The object's footprint must stay inside the basket. With basketWidth 4 the x limits are
        // ±2, so an object 2 wide fits at local x 1 (edges 0 and 2) but not at x 1.5, since 2.5 >
        // 2.
        if (closestGridElement.localPosition.x - placeableObject.GetSize().x / 2f < -basketWidth / 2f ||
            closestGridElement.localPosition.x + placeableObject.GetSize().x / 2f > basketWidth / 2f ||
            closestGridElement.localPosition.z - placeableObject.GetSize().z / 2f < -basketHeight / 2f ||
            closestGridElement.localPosition.z + placeableObject.GetSize().z / 2f > basketHeight / 2f) return;

        var placingPoint = currentBasket.GetGridElementWorldPosition(closestGridElement);
        // Lifts the point by the cell's current stack height along the basket's up axis, so the
        // new object sits on top of earlier ones.
        placingPoint += currentBasket.transform.up * closestGridElement.heightValue;

        // Half-extents of 0.49 × size make the box slightly smaller than the object, so neighbours
        // that only touch it are not counted. Up to one collider is tolerated before the placement
        // counts as overlapping.
        var hits = Physics.OverlapBox(placingPoint, (Vector3)placeableObject.GetSize() * 0.49f,
            currentBasket.transform.rotation);
        if (hits.Length > 1) {
            Debug.Log("Overlap detected");
            return;
        }

        placeableObject.Set(closestGridElement, placingPoint, currentBasket.transform.rotation,
            currentBasket.GetPlaceableObjectsParent());
        // The cell's height grows by the object's height. TryRemovingObject subtracts the same
        // amount.
        closestGridElement.heightValue += placeableObject.GetHeight();
        usedGridElements.Add(closestGridElement);
        onPlaceableObjectSet?.Invoke();
        currentBasket.StopShakingObjects();
        Taptic.Light();
    }

    private void TryRemovingObject() {
        if (currentBasket == null) return;

        RaycastHit hit;
        // A shorter 20-unit ray on placeableObjectsMask, so clicks hit placed items rather than
        // the basket.
        Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 20f, placeableObjectsMask);
        if (hit.collider == null) return;

        var placeableObject = hit.collider.GetComponent<PlaceableObject>();
        if (placeableObject == null || !placeableObject.IsSet()) return;

        // The cell is read before SetBack, which clears the object's link to it.
        var gridElement = placeableObject.GetAssociatedGridElement();
        if (usedGridElements.Contains(gridElement)) return;

        Debug.Log(gridElement.heightValue);
        gridElement.heightValue -= placeableObject.GetHeight();
        placeableObject.SetBack();
        usedGridElements.Add(gridElement);
        onPlaceableObjectRemoved?.Invoke();
        Taptic.Light();
    }

    /// <summary>
    /// Grid cells already changed during the current press. It is shared by placing and removing.
    /// </summary>
    private List<GridElement> usedGridElements = new List<GridElement>();

    public delegate void OnBasketBackOnShelf();

    public delegate void OnBasketPreparedForFilling();

    public delegate void OnBasketStartedMoving();

    public delegate void OnFillingStateSet();

    public delegate void OnPlaceableObjectRemoved();

    public delegate void OnPlaceableObjectSet();

    public delegate void OnRemovingStateSet();

    private enum PlacingState {
        Filling,
        Removing
    }
}
