/*
 * Makes a UI element pulse by looping its width to 105% and its height to 110% and back. The
 * height cycle starts half a second after the width cycle.
 */
using UnityEngine;
using DG.Tweening;

public class SquishSquashUI : MonoBehaviour
{
    [SerializeField]
    private float delay = default;

    private float xScale = 1;
    private float yScale = 1;

    private void Awake()
    {
        var rectTransform = GetComponent<RectTransform>();
        // Each setter rewrites the whole sizeDelta but reads the other axis live, so the two
        // tweens don't undo each other. Targets use the size at Awake.
        DOTween.To(() => rectTransform.sizeDelta.x, value => rectTransform.sizeDelta = new Vector2(value, rectTransform.sizeDelta.y), rectTransform.sizeDelta.x * 1.05f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic).SetDelay(delay);

        DOTween.To(() => rectTransform.sizeDelta.y, value => rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, value), rectTransform.sizeDelta.y * 1.1f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic).SetDelay(delay + 0.5f);
    }
}
