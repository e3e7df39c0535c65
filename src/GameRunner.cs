/*
 * Runs one stage as a coroutine. It deals six words (three negative, three positive) to listeners,
 * then plays each sentence part by part, timing the audio and raising events every frame so views
 * can redraw the text read so far. For parts with a word box, it then plays the box's current
 * word, which ChooseWord may have replaced, and judges it against the box's required type. Each
 * wrong word costs one health; reaching zero reports a loss and ends the run, while finishing
 * every sentence reports a win. Results leave only through the UnityEvent fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using System;
using System.Collections.Generic;

public class GameRunner : MonoBehaviour
{
    /// <summary>
    /// Serializable UnityEvent subclasses let the events below be wired with typed arguments in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class EventInt : UnityEvent<int>
    {
    }
        
    [Serializable]
    public class EventBool : UnityEvent<bool>
    {
    }
    
    [Serializable]
    public class EventSentenceData : UnityEvent<SentenceData>
    {
    }
    
    [Serializable]
    public class EventSentencePart : UnityEvent<SentencePart>
    {
    }
    
    [Serializable]
    public class EventWordBoxData : UnityEvent<WordBoxData>
    {
    }
    
    [Serializable]
    public class EventWordDataList : UnityEvent<List<WordData>>
    {
    }

    [Serializable]
    public class EventReaction : UnityEvent<bool, WordType>
    {
    }

    public AudioClip wrongAnswer;
        
    /// <summary>
    /// Starting health for each run; _currentHealth is the copy that decrements.
    /// </summary>
    [SerializeField]
    private int health;

    public EventInt healthInitlizedEvent;
    public EventInt healthChangedEvent;
    public EventSentenceData activeSentenceChangedEvent;
    public EventSentenceData activeSentenceBeingReadEvent;
    public EventSentencePart sentencePartChangedEvent;
    public EventWordBoxData activeBoxChangedEvent;
    public EventBool trainOfThoughtInteractableEvent;
    
    public EventBool gameFinishedEvent;
    
    public EventWordDataList setWordsEvent;

    public EventReaction wordBoxReactionEvent;

    private int _currentHealth;
    
    /// <summary>
    /// Box of the part being played, or null when the part has no box; ChooseWord writes the
    /// player's pick into it.
    /// </summary>
    private WordBoxData _currentWordBox;

    private StageData _gameData;

    public void RunGame(StageData gameData)
    {
        StartCoroutine(_RunGameCoroutine(gameData));
    }
    
    private IEnumerator _RunGameCoroutine(StageData gameData)
    {
        
        _gameData = gameData;
        _currentHealth = health;
        healthInitlizedEvent.Invoke(health);
        
        List<WordData> availableWords = new List<WordData>();
        // Shuffling first makes the first-unchosen-match picks below random. The pool needs at
        // least three words of each type, or the picker indexes past the end.
        ShuffleWordList(gameData.words);
        availableWords.Add(ChooseRandomWord(availableWords, gameData.words, WordType.negative));
        availableWords.Add(ChooseRandomWord(availableWords, gameData.words, WordType.negative));
        availableWords.Add(ChooseRandomWord(availableWords, gameData.words, WordType.negative));
        availableWords.Add(ChooseRandomWord(availableWords, gameData.words, WordType.positive));
        availableWords.Add(ChooseRandomWord(availableWords, gameData.words, WordType.positive));
        availableWords.Add(ChooseRandomWord(availableWords, gameData.words, WordType.positive));

        setWordsEvent.Invoke(availableWords);

        var currentSentenceIndex = 0;

        while(currentSentenceIndex < gameData.sentences.Count)
        {
            var currentSentence = gameData.sentences[currentSentenceIndex];
            activeSentenceChangedEvent.Invoke(currentSentence);

            foreach (var sentencePart in currentSentence.sentenceParts)
            {
                sentencePartChangedEvent.Invoke(sentencePart);

                if (sentencePart.hasBox)
                {
                    _currentWordBox = sentencePart.boxWord;
                    // Both timers are reset so highlighting for this part starts empty;
                    // GetCurrentTextRead turns timePassed into a visible character count.
                    _currentWordBox.timePassed = 0;
                }
                else
                {
                    _currentWordBox = null;
                }

                sentencePart.timePassed = 0;
                activeSentenceBeingReadEvent.Invoke(currentSentence);

                yield return new WaitForSeconds(sentencePart.delay);

                AudioManager.instance.PlaySound(sentencePart.sound);

                // Advances the part's own clock each frame until it reaches the clip length,
                // re-raising the event so listeners redraw the partial text; a 2 s clip at 60 fps
                // takes about 120 frames.
                while (sentencePart.timePassed < sentencePart.sound.length)
                {
                    yield return new WaitForEndOfFrame();
                    sentencePart.timePassed += Time.deltaTime;
                    activeSentenceBeingReadEvent.Invoke(currentSentence);
                }

                if (sentencePart.hasBox)
                {
                    AudioManager.instance.PlaySound(_currentWordBox.word.sound);
                    // Word buttons are disabled while the box word is spoken and re-enabled
                    // afterwards.
                    trainOfThoughtInteractableEvent.Invoke(false);

                    while (_currentWordBox.timePassed < _currentWordBox.word.sound.length)
                    {
                        yield return new WaitForEndOfFrame();
                        _currentWordBox.timePassed += Time.deltaTime;
                        activeSentenceBeingReadEvent.Invoke(currentSentence);
                    }

                    trainOfThoughtInteractableEvent.Invoke(true);

                    // Judges whatever word the box holds now: the player's pick if ChooseWord ran,
                    // otherwise the box's serialized default.
                    bool isChoiceCorrect = _currentWordBox.IsWordCorrect();

                    wordBoxReactionEvent.Invoke(isChoiceCorrect, _currentWordBox.word.type);

                    if (!isChoiceCorrect)
                    {
                        // This goes to the pause-ignoring source, so it is heard even while
                        // AudioListener is paused; the listener is unpaused after the clip's
                        // length.
                        AudioManager.instance.PlaySound(wrongAnswer, true);

                        _currentHealth--;
                        healthChangedEvent.Invoke(_currentHealth);

                        // Health is checked for exactly zero. StopAllCoroutines also ends this
                        // coroutine, which is not resumed after its next yield.
                        if (_currentHealth == 0)
                        {
                            gameFinishedEvent.Invoke(false);
                            StopAllCoroutines();
                        }

                        yield return new WaitForSeconds(wrongAnswer.length);
                        AudioListener.pause = false;
                    }
                }
            }
            
            currentSentenceIndex++;
        }

        gameFinishedEvent.Invoke(true);
    }

    public void ChooseWord(WordData word)
    {
        // Clicks during parts without a box are ignored.
        if (_currentWordBox == null)
        {
            return;
        }
        
        _currentWordBox.SetWord(word);
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle. For example, with n=3 it swaps list[2] with a random index
    /// from 0 to 2, then swaps list[1] with index 0 or 1. A new System.Random is built on each
    /// call.
    /// </summary>
    public void ShuffleWordList<T>(IList<T> list)  
    {  
        int n = list.Count;  
        var rng = new System.Random();
        while (n > 1) {  
            int k = (rng.Next(0, n) % n);  
            n--;  
            T value = list[k];  
            list[k] = list[n];  
            list[n] = value;  
        }  
    }

    /// <summary>
    /// Needs _gameData set by an earlier RunGame. It reshuffles the stage's list in place, then
    /// returns the first word of the given type, throwing if none exists.
    /// </summary>
    public WordData ChooseRandomWord(WordType type)
    {
        ShuffleWordList(_gameData.words);
        
        var i = 0;
        while (_gameData.words[i].type != type)
        {
            i++;
        }

        return _gameData.words[i];
    }

    /// <summary>
    /// Returns the first word in the already-shuffled pool that has this type and is not chosen
    /// yet, so three calls per type give three distinct words.
    /// </summary>
    private WordData ChooseRandomWord(List<WordData> chosenWords, List<WordData> wordsPool, WordType type)
    {
        var i = 0;
        while (chosenWords.Contains(wordsPool[i]) || wordsPool[i].type != type)
        {
            i++;
        }

        return wordsPool[i];
    }
}
