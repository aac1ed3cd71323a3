// Stand-in for the Taptic haptics plugin (a device): Light() only logs the tick.
using UnityEngine;

public static class Taptic {
    public static void Light() {
        Debug.Log("Taptic: light");
    }
}
