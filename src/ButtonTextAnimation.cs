/*
 * While zoom is enabled, pulses the object's scale around the scale captured in Awake; once zoom
 * is disabled, it snaps back to that scale every frame.
 */
using UnityEngine;

// ボタンの文字を小刻みにズームさせる
public class ButtonTextAnimation : MonoBehaviour
{
    public float zoomAmount = 0.05f;
    public float zoomSpeed = 8f;
    private Vector3 originalScale;
    private bool isZoomEnabled;

    // TitleManagerのStartより先に元のスケールを取る
    void Awake()
    {
        originalScale = transform.localScale;
    }

    void Update()
    {
        if (isZoomEnabled)
        {
            // With 0.05 and 8, the scale swings between 0.95 and 1.05 times the original, one
            // cycle about every 0.79 seconds (2π/8).
            transform.localScale = originalScale * (1 + zoomAmount * Mathf.Sin(Time.time * zoomSpeed));
        }
        else
        {
            transform.localScale = originalScale;
        }
    }

    public void SetZoomEnabled(bool isEnabled)
    {
        isZoomEnabled = isEnabled;
    }
}
