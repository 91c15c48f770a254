using System.Collections;
using UnityEngine;

namespace TwentyTwentyFive
{
    public class ScreenShake : MonoBehaviour
{
    public float shakeDuration = 0.5f;
    public float shakeMagnitude = 0.1f;
    public float shakeFrequency = 5f;

    private Camera cam;
    private Vector3 originalPosition;
    private float currentShakeMagnitude;

    // Event for Screen Shake
    public System.Action OnShakeTriggered;

    void Start()
    {
        cam = Camera.main;
        // The rest position is captured once at Start. If the camera moves later, each shake snaps
        // it back to this point.
        originalPosition = cam.transform.position;

        // Subscribe to the event
        OnShakeTriggered += TriggerShake;
    }

    public void Update() //for debug
    {
        if (Input.GetKeyDown(KeyCode.Space)) // Press Space to trigger shake
        {
            InvokeShake();
        }
    }

    private void TriggerShake()
    {
        StartCoroutine(Shake());
    }

    private IEnumerator Shake()
    {
        float elapsed = 0.0f;

        while (elapsed < shakeDuration)
        {
            float x = Random.Range(-currentShakeMagnitude, currentShakeMagnitude);
            float y = Random.Range(-currentShakeMagnitude, currentShakeMagnitude);

            cam.transform.position = new Vector3(originalPosition.x + x, originalPosition.y + y, originalPosition.z);

            elapsed += Time.deltaTime;

            // shakeFrequency is treated as milliseconds. elapsed only adds one frame's deltaTime
            // per step, so the real shake lasts longer than shakeDuration.
            yield return new WaitForSeconds(shakeFrequency / 1000);
        }

        cam.transform.position = originalPosition;
    }

    /// <summary>
    /// Call this method from any script to trigger the screen shake.
    /// </summary>
    public void InvokeShake()
    {
        // Each shake jitters around the set magnitude; the field itself is left as set.
        currentShakeMagnitude = Random.Range(shakeMagnitude - 0.009f, shakeMagnitude + 0.010f);
        OnShakeTriggered?.Invoke();
    }

    private void OnDestroy()
    {
        // Unsubscribe from the event to prevent memory leaks
        OnShakeTriggered -= TriggerShake;
    }
}
}
