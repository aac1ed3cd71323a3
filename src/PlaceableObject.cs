/*
 * An item that sits in a source container until Set moves it into a basket. SetBack returns it to
 * the parent and local pose recorded in Start. The associated grid element also acts as the placed
 * flag. While placed and shaking, the item wobbles around its z axis, and StopShaking restores the
 * rotation it was given when placed.
 */
using ElvoDex;
using NaughtyAttributes;
using UnityEngine;

public class PlaceableObject : MonoBehaviour {
    [Header("Settings")] [SerializeField] private Vector3Int size;

    private GridElement associatedGridElement;
    private Vector3 initialLocalPosition;
    private Quaternion initialLocalRotation;
    private Quaternion setRotation;
    private Transform initialParent;

    [Header(" Shaking ")] private bool isShaking;
    private float randomOffset;

    private void Awake() {
    }

    private void OnDestroy() {
    }

    private void Start() {
        // A random phase between 0 and π keeps objects from wobbling in step.
        randomOffset = Random.Range(0, Mathf.PI);

        // Recorded in Start, so SetBack is only meaningful after this object's Start has run.
        initialParent = transform.parent;
        initialLocalPosition = transform.localPosition;
        initialLocalRotation = transform.localRotation;
    }

    private void Update() {
        // Unplaced objects never shake, even after StartShaking.
        if (!isShaking || !IsSet()) return;

        Shake();
    }

    public Vector3Int GetSize() {
        return size;
    }

    public int GetHeight() {
        return size.y;
    }

    public void Set(GridElement gridElement, Vector3 position, Quaternion rotation, Transform parent) {
        associatedGridElement = gridElement;
        transform.position = position;
        transform.rotation = rotation;
        // Kept separately so StopShaking can undo the wobble's changes to transform.rotation.
        setRotation = rotation;
        transform.SetParent(parent);
    }

    public GridElement GetAssociatedGridElement() {
        return associatedGridElement;
    }

    public void SetBack() {
        transform.SetParent(initialParent);
        transform.localPosition = initialLocalPosition;
        transform.localRotation = initialLocalRotation;

        associatedGridElement = null;
    }

    public void StartShaking() {
        isShaking = true;
    }

    public void StopShaking() {
        if (!isShaking) return;

        isShaking = false;
        if (IsSet()) transform.rotation = setRotation;
    }

    private void Shake() {
        // Sets the local z angle to 2·sin(20t + offset): a swing of ±2 degrees repeating about
        // every 0.31 s.
        transform.localEulerAngles = transform.localEulerAngles.With(z: 2f * Mathf.Sin(Time.time * 20f + randomOffset));
    }

    public bool IsSet() {
        return associatedGridElement != null;
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, size);
    }
}
