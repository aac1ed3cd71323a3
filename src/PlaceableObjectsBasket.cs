/*
 * A source container whose child objects are handed out one at a time for placing. Selecting tilts
 * it to -30 degrees on x and deselecting to -10 degrees, each over 0.3 s.
 */
using NaughtyAttributes;
using UnityEngine;

public class PlaceableObjectsBasket : MonoBehaviour {
    [Header(" Elements ")] [SerializeField] private Transform placeableObjectsParent;

    private int initialPlaceableObjectsCount;

    private void Start() {
        initialPlaceableObjectsCount = placeableObjectsParent.childCount;
    }

    private void Update() {
    }

    public void Select() {
        LeanTween.cancel(gameObject);
        LeanTween.rotate(gameObject, new Vector3(-30f, 0f, 0f), 0.3f);
    }

    public void Deselect() {
        LeanTween.cancel(gameObject);
        LeanTween.rotate(gameObject, new Vector3(-10f, 0f, 0f), 0.3f);
    }

    public PlaceableObject GetPlaceableObject() {
        for (var i = 0; i < placeableObjectsParent.childCount; i++) {
            var placeableObject = placeableObjectsParent.GetChild(i).GetComponent<PlaceableObject>();
            // Returns the first child in hierarchy order that is not yet placed. It returns null
            // once all remaining children are placed.
            if (!placeableObject.IsSet()) return placeableObject;
        }

        return null;
    }

    public float GetCompletionPercent() {
        // Ratio of current children to those at Start. For example, 10 at Start and 7 now gives
        // 0.7.
        return (float)placeableObjectsParent.childCount / initialPlaceableObjectsCount;
    }
}
