/*
 * Shows one sentence line as two TextMeshPro labels, one given the full text and one the read
 * text, and keeps their font sizes equal.
 */
using UnityEngine;
using TMPro;

public class ScrollerLine : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _transparentTextUI = null;
    [SerializeField] private TextMeshProUGUI _readTextUI = null;
    /// <summary>
    /// Not saved by Unity serialization, so it is only set at runtime.
    /// </summary>
    [System.NonSerialized] public SentenceData sentenceData;
    public RectTransform rectTransform;

    private void Awake()
    {
        // Replaces any Inspector-assigned value with this object's own RectTransform.
        rectTransform = GetComponent<RectTransform>();
    }

    public void UpdateText(string fullText, string readText)
    {
        _transparentTextUI.text = fullText;
        _readTextUI.text = readText;
    }

    public void SetFontSize(int fontSize)
    {
        _transparentTextUI.fontSize = fontSize;
        _readTextUI.fontSize = fontSize;
    }
}
