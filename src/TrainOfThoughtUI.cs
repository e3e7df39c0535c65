/*
 * Fills a container with buttons for a shuffled word list; a click raises an event with the
 * clicked word, gives that button a new random word of the same type from the runner, and reorders
 * every button at random. Populate must run first, since clicks and the interactable toggle act on
 * the button list it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TrainOfThoughtUI : MonoBehaviour
{
    [SerializeField]
    private TrainOfThoughtButton _buttonPrefab;
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private GameRunner _gameRunner;
    private List<TrainOfThoughtButton> _buttons = new List<TrainOfThoughtButton>();
    [Serializable]
    public class ClickEvent : UnityEvent<WordData> { };
    public ClickEvent onButtonClickedEvent;

    public void Populate(List<WordData> words)
    {
        // Destroy takes effect at frame end, so childCount stays fixed and indexing reaches every
        // old child.
        for (int i = 0; i < _content.childCount; i++)
        {
            Destroy(_content.GetChild(i).gameObject);
        }
        _buttons.Clear();
        ShuffleWordList(words);
        foreach(WordData nextWord in words)
        {
            var nextButton = Instantiate<TrainOfThoughtButton>(_buttonPrefab, _content.transform);
            nextButton.SetWord(nextWord, this);
            _buttons.Add(nextButton);
        }
    }

    /// <summary>
    /// Shuffles the caller's list in place by swapping a random index below count into the last
    /// unshuffled slot; the modulo has no effect, since Next excludes its upper bound.
    /// </summary>
    public void ShuffleWordList<T>(IList<T> list)
    {
        int count = list.Count;
        System.Random rnd = new System.Random();
        while (count > 1)
        {
            int k = (rnd.Next(0, count)) % count;
            count--;
            T value = list[k];
            list[k] = list[count];
            list[count] = value;
        }
    }

    public void OnButtonClicked(TrainOfThoughtButton button)
    {
        onButtonClickedEvent.Invoke(button.word);
        button.SetWord(_gameRunner.ChooseRandomWord(button.word.type), this);
        ShuffleWordList<TrainOfThoughtButton>(_buttons);
        foreach(TrainOfThoughtButton obj in _buttons)
        {
            // Moving each button to the end in shuffled order makes the sibling order, and so the
            // layout, follow the new order.
            obj.transform.SetAsLastSibling();
        }
    }

    public void ToggleButtonsInteractable(bool interactable)
    {
        foreach(TrainOfThoughtButton button in _buttons)
        {
            button.GetComponent<UnityEngine.UI.Button>().interactable = interactable;
        }
    }
}
