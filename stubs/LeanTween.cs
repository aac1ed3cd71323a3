// Small replacement for the LeanTween tweening library, which no registry here serves: tweens run over the frames.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This stub offers only setOnComplete, and its tweens always interpolate linearly, whereas
/// LeanTween's own LTDescr also has setters such as setEase.
/// </summary>
public class LTDescr {
    internal GameObject gameObject;
    internal Action<float> apply;
    internal float duration, elapsed;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete) {
        this.onComplete = onComplete;
        return this;
    }
}

public static class LeanTween {
    private static List<LTDescr> tweens = new List<LTDescr>();
    private static Runner runner;

    public static void cancel(GameObject gameObject) {
        tweens.RemoveAll(tween => tween.gameObject == gameObject);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) {
        var from = gameObject.transform.position;
        return Add(gameObject, time, t => gameObject.transform.position = Vector3.Lerp(from, to, t));
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) {
        var from = gameObject.transform.rotation.eulerAngles;
        return Add(gameObject, time, t => gameObject.transform.rotation = Quaternion.Euler(Vector3.Lerp(from, to, t)));
    }

    private static LTDescr Add(GameObject gameObject, float duration, Action<float> apply) {
        runner ??= new GameObject("LeanTween").AddComponent<Runner>();
        var tween = new LTDescr { gameObject = gameObject, duration = duration, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    private class Runner : MonoBehaviour {
        private void Update() {
            foreach (var tween in tweens.ToArray()) {
                if (!tweens.Contains(tween)) continue;
                tween.elapsed += Time.deltaTime;
                tween.apply(Math.Min(tween.elapsed / tween.duration, 1f));
                if (tween.elapsed < tween.duration) continue;
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }

        private void OnDestroy() {
            tweens.Clear();
            runner = null;
        }
    }
}
