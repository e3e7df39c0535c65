/*
 * Serializable sentence made of parts, each with text, a voice clip, a lead-in delay and
 * optionally a word box. The full form joins every part's text with its box word in blue bold
 * underline; the highlighted form joins only what each part's and box's timer says has been read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SentenceData
{
    public int fontSize;
    public List<SentencePart> sentenceParts;

    public string ConstructFullSentence()
    {
        string resultSentence = string.Empty;

        foreach (var sentencePart in sentenceParts)
        {
            resultSentence += sentencePart.text + " ";

            if (sentencePart.hasBox)
            {
                resultSentence += sentencePart.boxWord.GetFullText();
            }
        }

        return resultSentence;
    }

    public string ConstructHighlightedSentence()
    {
        string resultSentence = string.Empty;

        foreach (var sentencePart in sentenceParts)
        {
            resultSentence += sentencePart.GetCurrentTextRead();

            if (sentencePart.hasBox)
            {
                resultSentence += sentencePart.boxWord.GetCurrentTextRead();
            }
        }

        return resultSentence;
    }
}

[System.Serializable]
public class SentencePart
{
    [UnityEngine.Serialization.FormerlySerializedAs("Text")]
    public string text;

    public AudioClip sound;

    public float delay;

    public bool hasBox = true;

    public WordBoxData boxWord;

    /// <summary>
    /// Runtime playback clock that is not saved; GameRunner resets it and advances it.
    /// </summary>
    [System.NonSerialized]
    public float timePassed;

    public string GetCurrentTextRead()
    {
        // For example, with 11 characters of text 1 s into a 2 s clip, progress is 0.5, giving 5
        // characters plus a trailing space.
        var progress = Mathf.Clamp01(timePassed / sound.length);
        int charCount = (int)(text.Length * progress);

        var sentenceSoFar = text.Substring(0, charCount) + " ";
        return sentenceSoFar;
    }
}
