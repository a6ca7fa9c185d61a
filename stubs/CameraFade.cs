using System;
using UnityEngine;

/// <summary>
/// A stand-in for an outside camera-fade helper. It fades nothing: it waits delay + duration
/// seconds of game time on its own object, calls onFinish once, then destroys that object.
/// </summary>
public class CameraFade : MonoBehaviour {

	private float waitTime;
	private float elapsed;
	private Action onFinish;

	public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay, Action onFinish) {
		CameraFade fade = new GameObject("CameraFade").AddComponent<CameraFade>();
		fade.waitTime = delay + duration;
		fade.onFinish = onFinish;
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed >= waitTime) {
			Destroy(gameObject);
			onFinish();
		}
	}
}
