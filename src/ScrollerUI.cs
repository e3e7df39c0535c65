/*
 * Scrolls sentence lines through a masked panel and turns the panel into an end screen.
 * ChangeSentence sends the current line up to the top anchor and destroys it, while a new line
 * rises from the bottom anchor to the middle. RefreshSentence rebuilds the current line's text, so
 * ChangeSentence must have run first. OpenUp grows the panel and shows the result title, the
 * choices and, on a loss, a blood effect; CloseDown shrinks and hides it again.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class ScrollerUI : MonoBehaviour
{
    [SerializeField]
    private RectMask2D _mask;

    [SerializeField]
    private RectTransform _bloodEffect;

    [SerializeField]
    private CanvasGroup _endScreen = default;

    [SerializeField]
    private CanvasGroup _trainOfThought = default;

    [SerializeField]
    private TextMeshProUGUI _winLoseTitleUI = default;

    [SerializeField]
    private TextMeshProUGUI _choiceTestUI = default;

    [SerializeField]
    private RectTransform _topAnchor;

    [SerializeField]
    private RectTransform _middleAnchor;

    [SerializeField]
    private RectTransform _botAnchor;

    [SerializeField]
    private ScrollerLine _textLinePrefab;

    /// <summary>
    /// The line currently at the middle anchor; it is replaced on every ChangeSentence.
    /// </summary>
    private ScrollerLine _currentLine;

    [SerializeField]
    private float _scrollSpeed = 0.3f;

    public void ChangeSentence(SentenceData newSentenceData)
    {
        _bloodEffect.gameObject.SetActive(false);

        if (_currentLine != null)
        {
            // Captured in a local so the completion callback destroys this line, not whichever
            // line _currentLine points to later.
            var previousLine = _currentLine;
            previousLine.rectTransform.DOAnchorPosY(_topAnchor.anchoredPosition.y, _scrollSpeed).OnComplete(() =>
            {
                Destroy(previousLine.gameObject);
            });
        }

        var line = Instantiate(_textLinePrefab, _mask.transform);
        line.rectTransform.anchoredPosition = _botAnchor.anchoredPosition;
        line.rectTransform.DOAnchorPosY(_middleAnchor.anchoredPosition.y, _scrollSpeed);
        line.sentenceData = newSentenceData;
        // A font size of 0 falls back to 30.
        line.SetFontSize(newSentenceData.fontSize != 0 ? newSentenceData.fontSize : 30);

        _currentLine = line;
    }

    public void RefreshSentence(SentenceData sentence)
    {
        // Ignores the argument and reads the line's own sentenceData: first the full sentence,
        // then only the part read so far.
        _currentLine.UpdateText(_currentLine.sentenceData.ConstructFullSentence(), _currentLine.sentenceData.ConstructHighlightedSentence());
    }

    public void OpenUp(bool lost, string choiceText)
    {
        StartCoroutine(_OpenUp(lost, choiceText));
    }

    public void CloseDown()
    {
        StartCoroutine(_CloseDown());
    }

    private IEnumerator _OpenUp(bool lost, string choiceText)
    {
        if (_currentLine != null)
        {
            Destroy(_currentLine.gameObject);
        }

        var timeToOpen = 1f;
        var rectTransform = GetComponent<RectTransform>();
        // The panel grows to 425 units tall and moves to y 10 over one second; CloseDown reverses
        // this to 100 and 70.
        rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 425), timeToOpen).SetEase(Ease.InOutCubic);
        rectTransform.DOAnchorPosY(10, timeToOpen);

        _endScreen.DOFade(1, timeToOpen);
        _endScreen.interactable = true;
        _endScreen.blocksRaycasts = true;

        _trainOfThought.DOFade(0, timeToOpen);
        _trainOfThought.interactable = false;
        _trainOfThought.blocksRaycasts = false;

        _choiceTestUI.text = choiceText;

        _winLoseTitleUI.text = lost ? "You lose - Your choices:" : "You win - your choices";

        // On a loss, the blood effect appears two seconds in (one for opening, one more pause),
        // then scales from half size to full in 0.2 s.
        if (lost)
        {
            yield return new WaitForSeconds(timeToOpen);

            yield return new WaitForSeconds(1f);

            _bloodEffect.gameObject.SetActive(true);
            _bloodEffect.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            _bloodEffect.DOScale(Vector3.one, 0.2f);
        }
    }

    private IEnumerator _CloseDown()
    {
        var timeToClose = 1f;

        var rectTransform = GetComponent<RectTransform>();
        rectTransform.DOSizeDelta(new Vector2(rectTransform.sizeDelta.x, 100), timeToClose).SetEase(Ease.InOutCubic);
        rectTransform.DOAnchorPosY(70, timeToClose);

        _endScreen.DOFade(0, timeToClose);
        _endScreen.interactable = false;
        _endScreen.blocksRaycasts = false;

        GetComponent<CanvasGroup>().DOFade(0, timeToClose);
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        // The blood effect is hidden only after the close animation has had its full second.
        yield return new WaitForSeconds(timeToClose);

        _bloodEffect.gameObject.SetActive(false);
    }
}
