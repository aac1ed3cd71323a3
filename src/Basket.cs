/*
 * Lays out a width by height grid of cells centred on the basket, and maps a world point to the
 * nearest cell using the basket's current pose. Start records the starting pose and builds the
 * cells, so a lookup before the first frame returns null. The shake calls go to each item under
 * the items parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class Basket : MonoBehaviour {
    [Header(" Settings ")] [SerializeField] private int width;
    [SerializeField] private int height;
    [SerializeField] private float size;
    [SerializeField] private int maxHeight;

    [Header(" Elements ")] [SerializeField]
    private Transform placeableObjectsParent;

    private List<GridElement> gridElements = new List<GridElement>();
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    private void Start() {
        initialPosition = transform.position;
        initialRotation = transform.rotation;

        // The offsets centre the grid: width 3 with size 1 gives -1, 0 and 1, while width 2 gives
        // -0.5 and 0.5.
        for (var i = 0; i < width; i++)
            for (var j = 0; j < height; j++)
                gridElements.Add(new GridElement {
                    localPosition = new Vector3((i - (width - 1) / 2f) * size, 0, (j - (height - 1) / 2f) * size)
                });
    }

    public void Select() {
        Debug.Log(gameObject.name + " selected");
    }

    public void Unselect() {
        Debug.Log(gameObject.name + " unselected");
    }

    public void StartShakingObjects() {
        // Every child must carry a PlaceableObject, or the call on the null result throws.
        for (var i = 0; i < placeableObjectsParent.childCount; i++)
            placeableObjectsParent.GetChild(i).GetComponent<PlaceableObject>().StartShaking();
    }

    public void StopShakingObjects() {
        for (var i = 0; i < placeableObjectsParent.childCount; i++)
            placeableObjectsParent.GetChild(i).GetComponent<PlaceableObject>().StopShaking();
    }

    public Vector3 GetInitialPosition() {
        return initialPosition;
    }

    public Quaternion GetInitialRotation() {
        return initialRotation;
    }

    public GridElement GetClosestGridElement(Vector3 point) {
        GridElement closestGridElement = null;
        var closestDistance = float.MaxValue;
        foreach (var gridElement in gridElements) {
            var distance = Vector3.Distance(GetGridElementWorldPosition(gridElement), point);
            // Only a strictly closer cell replaces the current one, so on a tie the earlier cell
            // in list order wins.
            if (distance >= closestDistance) continue;
            closestDistance = distance;
            closestGridElement = gridElement;
        }

        return closestGridElement;
    }

    public Vector3 GetGridElementWorldPosition(GridElement gridElement) {
        // Cells lie at the basket's own height; heightValue plays no part here.
        return transform.position + transform.rotation * gridElement.localPosition;
    }

    public int GetMaxHeight() {
        return maxHeight;
    }

    public int GetWidth() {
        return width;
    }

    public int GetHeight() {
        return height;
    }

    public float GetSize() {
        return size;
    }

    public Transform GetPlaceableObjectsParent() {
        return placeableObjectsParent;
    }
}
