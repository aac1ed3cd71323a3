/*
 * A basket cell: its offset from the basket centre plus heightValue.
 */
using UnityEngine;

public class GridElement {
    public int heightValue;
    public Vector3 localPosition;
}
