/*
 * Button for one selectable word: it shows the word's name in red for negative and green
 * otherwise, and passes itself to its TrainOfThoughtUI when clicked. SetWord must run before any
 * click.
 */
using TMPro;
using UnityEngine;

public class TrainOfThoughtButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text = default;

    private WordData _word;
    public WordData word => _word;

    private TrainOfThoughtUI _controller;

    public void SetWord(WordData word, TrainOfThoughtUI controller)
    {
        _word = word;
        _controller = controller;
        _text.text = _word.name;
        _text.color = word.type == WordType.negative ? Color.red : Color.green;
    }

    public void OnClick()
    {
        _controller.OnButtonClicked(this);
    }
}
