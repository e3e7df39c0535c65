/*
 * Word slot inside a sentence part. It holds a required type, a serialized default word and a
 * runtime pick that overrides the default, plus a playback clock used for highlighting.
 */
using UnityEngine;

[System.Serializable]
public class WordBoxData
{
    public WordType wordType;

    [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("word")]
    private WordData _word;

    [System.NonSerialized]
    private WordData _runtimeWord;

    [System.NonSerialized]
    public float timePassed;

    public WordData word
    {
        // The runtime pick wins when set; it is not serialized, so the serialized default stays as
        // authored.
        get => _runtimeWord == null ? _word : _runtimeWord;
        set => _runtimeWord = value;
    }
    
    public void SetWord(WordData word)
    {
        this.word = word;
    }

    public bool IsWordCorrect()
    {
        // A required type of both accepts any word.
        return word.type == wordType || wordType == WordType.both;
    }

    public string GetCurrentTextRead()
    {
        var progress = Mathf.Clamp01(timePassed / word.sound.length);
        int charCount = (int)(word.name.Length * progress);

        // Nothing read yet gives a single space; otherwise it gives the read prefix of the word's
        // name in bold and underlined.
        return charCount > 0 ? "<u>" + "<b>" + word.name.Substring(0, charCount) + "</b>" + "</u>" +  " " : " ";
    }

    public string GetFullText()
    {
        return "<color=#0000bb>" + "<u>" + "<b>" + word.name + "</b>" + "</u>" + "</color>" + " ";
    }
}
