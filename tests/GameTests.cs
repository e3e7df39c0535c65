/*
 * Plays the scene that Program.BuildScene returns by stepping the static engine frame by frame,
 * clicking buttons by their label, and reading back what it renders, what it prints to the
 * console, and what the runner raises through its sentencePartChangedEvent and gameFinishedEvent.
 * xUnit builds a new instance for each test, so every test gets its own scene, output buffer and
 * event lists, while the engine state they drive stays shared. StartGame clicks Start and waits
 * for the first part to be read. Answer then takes blanks in the order their parts arrive and
 * clicks a word for each, and PlayStage repeats Answer until the stage ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scene that the start builds, with its stages, through the engine stand-in's frames and
/// clicks: one test for each job of the game, then the rules they rest on.
/// </summary>
public class GameTests
{
    private readonly Scene _scene = Program.BuildScene();
    /// <summary>
    /// Holds everything written to the console, where the tests look for king reactions and sound
    /// messages.
    /// </summary>
    private readonly StringWriter _printed = new StringWriter();
    /// <summary>
    /// Every part the runner announces, in arrival order; Answer counts the parts with a blank from
    /// this list.
    /// </summary>
    private readonly List<SentencePart> _parts = new List<SentencePart>();
    private readonly List<bool> _results = new List<bool>();
    /// <summary>
    /// How many announced blanks have already been answered; it is both a count and the index of
    /// the next blank among the hasBox parts.
    /// </summary>
    private int _answered;

    public GameTests()
    {
        // Console output is redirected before any frame runs, so nothing printed by the scene is
        // lost.
        Console.SetOut(_printed);
        _scene.runner.sentencePartChangedEvent.AddListener(_parts.Add);
        _scene.runner.gameFinishedEvent.AddListener(_results.Add);
        // Runs one frame so each test starts from a scene that has already been updated once.
        Engine.Frame();
    }

    /// <summary>
    /// The rendered text of what the camera holder shows; tests match substrings such as "Button:
    /// Start" or "Full Text:".
    /// </summary>
    private string Screen => Engine.Render(_scene.cameraHolder);

    /// <summary>
    /// Reads the button components in child order each time it is used; a list kept from earlier
    /// can hold buttons that have since been removed, which tests detect by comparing them with
    /// null.
    /// </summary>
    private List<TrainOfThoughtButton> Buttons => Enumerable.Range(0, _scene.content.childCount)
        .Select(i => _scene.content.GetChild(i).GetComponent<TrainOfThoughtButton>()).ToList();

    /// <summary>
    /// The arrival of this part in _parts marks the start of the given stage.
    /// </summary>
    private SentencePart FirstPart(int stage) => _scene.stages[stage].sentences[0].sentenceParts[0];

    /// <summary>
    /// Joins the highlighted text of every sentence in the stage, the form the result screen lists.
    /// </summary>
    private string Read(int stage) => string.Concat(_scene.stages[stage].sentences.Select(s => s.ConstructHighlightedSentence()));

    /// <summary>
    /// The condition is checked before each frame, so no frame runs when it already holds; after
    /// 3600 frames, a minute at 60 frames per second, the test fails.
    /// </summary>
    private void RunUntil(Func<bool> condition)
    {
        for (int frame = 0; !condition(); frame++)
        {
            Assert.True(frame < 60 * 60, "nothing happened for a minute");
            Engine.Frame();
        }
    }

    private void StartGame()
    {
        // Remembers the current count so the wait ends on a part announced after this click.
        var parts = _parts.Count;
        Assert.True(Engine.Click("Start"));
        RunUntil(() => _parts.Count > parts);
    }

    // Waits for the next blank and clicks a right or a wrong word for it, as far as the buttons
    // offer one; null once the stage has ended instead.
    private WordData Answer(bool right)
    {
        var results = _results.Count;
        // Waits until either a blank past the ones already answered has been announced or a new
        // game result arrives; for example, with _answered at 2, the third part with a blank lets
        // it go on.
        RunUntil(() => _parts.Count(p => p.hasBox) > _answered || _results.Count > results);
        // A result arriving first means the stage ended, and the null return stops PlayStage.
        if (_results.Count > results)
        {
            return null;
        }
        // Picks the blank at index _answered and moves the index on to the next one.
        var box = _parts.Where(p => p.hasBox).ElementAt(_answered++).boxWord;
        // Words whose fit matches the wanted answer get key 0, and the stable sort keeps button
        // order among equal keys, so First takes the first such word or falls back to another one.
        // For a positive blank with right false, negative words fit false, which equals right, so
        // one of them is clicked. A blank of type both fits every word, so even a wrong answer
        // clicks a fitting word there.
        var word = Buttons.Select(b => b.word)
            .OrderBy(w => (w.type == box.wordType || box.wordType == WordType.both) == right ? 0 : 1).First();
        Assert.True(Engine.Click(word.name));
        return word;
    }

    private void PlayStage(bool right)
    {
        // Each pass answers one blank; the loop ends once Answer reports the stage result.
        while (Answer(right) != null)
        {
        }
    }

    [Fact]
    public void MenuShowsAtStartWithThePanelsHiddenAndTheMusicLooped()
    {
        Assert.Contains("Button: Quit", Screen);
        foreach (var panel in new[] { _scene.scroller, _scene.trainOfThought })
        {
            Assert.Equal(0, panel.alpha);
            Assert.False(panel.interactable || panel.blocksRaycasts);
        }
        Assert.Equal("background", _scene.music.clip.name);
        Assert.True(_scene.music.isPlaying && _scene.music.loop);
        Assert.True(Engine.Click("Start"));
    }

    [Fact]
    public void StartMovesToTheRedKingShowsThePanelsAndReadsStageOne()
    {
        Assert.True(Engine.Click("Start"));
        // After 1.9 s nothing has been read and the panel is still hidden; after 3.1 s in total
        // the camera has reached the red king.
        Engine.Run(1.9f);
        Assert.Equal(0, _scene.trainOfThought.alpha);
        Assert.Empty(_parts);
        Engine.Run(1.2f);
        Assert.Equal(_scene.redKing.position.x, _scene.cameraHolder.position.x);
        Assert.Equal(1, _scene.scroller.alpha);
        Assert.Equal(1, _scene.trainOfThought.alpha);
        Assert.DoesNotContain("Button: Start", Screen);
        Assert.Contains("Full Text: " + FirstPart(0).text, Screen);
    }

    [Fact]
    public void ReadTextGrowsWithTheClipAndTheNextSentenceScrollsIn()
    {
        StartGame();
        var sentence = _scene.stages[0].sentences[0];
        var part = sentence.sentenceParts[0];
        var line = _scene.mask.GetChild(0);
        string Text(int child) => line.GetChild(child).GetComponent<TextMeshProUGUI>().text;
        Assert.Equal(sentence.ConstructFullSentence(), Text(0));
        // After the part's delay plus a third of its clip some text shows, and after another third
        // it has grown, always as a prefix of the part's text.
        Engine.Run(part.delay + part.sound.length / 3);
        var read = Text(1).TrimEnd();
        Engine.Run(part.sound.length / 3);
        Assert.StartsWith(read, Text(1));
        Assert.StartsWith(Text(1).TrimEnd(), part.text);
        Assert.True(Text(1).TrimEnd().Length > read.Length && read.Length > 0);

        // When the second sentence starts, both lines sit in the mask for a while; 0.4 s later
        // only the new one is left.
        RunUntil(() => _parts.Contains(_scene.stages[0].sentences[1].sentenceParts[0]));
        Assert.Equal(2, _scene.mask.childCount);
        Engine.Run(0.4f);
        Assert.Equal(1, _scene.mask.childCount);
        Assert.Equal(_scene.stages[0].sentences[1].ConstructFullSentence(), _scene.mask.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void SixWordsThreeOfEachColourFromTheStagesPoolAndNewOnesForStageTwo()
    {
        StartGame();
        void AssertOffered(StageData stage)
        {
            var words = Buttons.Select(b => b.word).ToList();
            Assert.Equal(6, words.Distinct().Count());
            Assert.Equal(3, words.Count(w => w.type == WordType.negative));
            Assert.Equal(3, words.Count(w => w.type == WordType.positive));
            Assert.All(words, w => Assert.Contains(w, stage.words));
            Assert.All(Buttons, b => Assert.Equal(b.word.type == WordType.negative ? Color.red : Color.green,
                b.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color));
        }
        AssertOffered(_scene.stages[0]);
        var first = Buttons;
        PlayStage(true);
        RunUntil(() => _parts.Contains(FirstPart(1)));
        AssertOffered(_scene.stages[1]);
        // The buttons kept from stage one compare equal to null once stage two has begun.
        Assert.All(first, b => Assert.True(b == null));
    }

    [Fact]
    public void AClickedWordFillsTheComingBlankButNoneOtherwise()
    {
        StartGame();
        var box = _parts[0].boxWord;
        var button = Buttons.First(b => b.word.type == box.wordType);
        var word = button.word;
        Assert.True(Engine.Click(word.name));
        // The click assigns the word to the blank at once; it shows in bold on screen only after
        // the part's delay.
        Assert.Same(word, box.word);
        Engine.Run(_parts[0].delay + 0.1f);
        Assert.Contains($"<b>{word.name}</b>", Screen);
        Assert.Equal(word.type, button.word.type);
        Assert.Equal(6, Buttons.Count);

        // Once the blank's own clip has started, every button is disabled and a click does
        // nothing.
        RunUntil(() => box.timePassed > 0);
        Assert.All(Buttons, b => Assert.False(b.GetComponent<Button>().interactable));
        Assert.False(Engine.Click(Buttons[0].word.name));

        // After the last announced part has no blank, a click leaves all assigned words unchanged.
        RunUntil(() => !_parts.Last().hasBox);
        var blanks = _parts.Where(p => p.hasBox).Select(p => p.boxWord.word).ToList();
        Assert.True(Engine.Click(Buttons[0].word.name));
        Assert.Equal(blanks, _parts.Where(p => p.hasBox).Select(p => p.boxWord.word));
    }

    [Fact]
    public void ARightWordPleasesTheKingAndAWrongOneAngersHimAndCostsAHeart()
    {
        StartGame();
        var word = Answer(true);
        RunUntil(() => _printed.ToString().Contains("Red King: "));
        // The printed reaction depends on whether the right word was positive or negative.
        Assert.Contains("Red King: " + (word.type == WordType.positive ? "Hojosama" : "Flattered"), _printed.ToString());
        Assert.Equal(3, _scene.hearts.childCount);

        Answer(false);
        RunUntil(() => _printed.ToString().Contains("Red King: Angry"));
        Assert.Equal(2, _scene.hearts.childCount);
        Assert.Contains("Unpaused Sound: wrong", _printed.ToString());
    }

    [Fact]
    public void ALossShowsWhatWasReadStopsTheStageAndRestartsFromStageOne()
    {
        StartGame();
        PlayStage(false);
        var parts = _parts.Count;
        // The result shows 1.5 s after the last blank, the blood 1 s later; 10 s on, no further
        // part has been read, one false result was raised and the camera is back at x 0.
        Engine.Run(1.5f);
        Assert.Contains("Result: You lose - Your choices:", Screen);
        Assert.Contains("Choices: " + Read(0) + "...", Screen);
        Assert.DoesNotContain(FirstPart(1).text, Screen);
        Assert.DoesNotContain("[Blood]", Screen);
        Engine.Run(1);
        Assert.Contains("[Blood]", Screen);
        Assert.Equal("game over", _scene.music.clip.name);
        Engine.Run(10);
        Assert.Equal(parts, _parts.Count);
        Assert.Equal(new[] { false }, _results);
        Assert.Equal(0, _scene.cameraHolder.position.x);

        // Lost in stage 2, both stages' text shows.
        Assert.True(Engine.Click("Menu"));
        Engine.Run(1);
        StartGame();
        // A new start begins again at stage one's first part.
        Assert.Same(FirstPart(0), _parts.Last());
        PlayStage(true);
        PlayStage(false);
        Engine.Run(1);
        Assert.Contains("Choices: " + Read(0) + "\n\n" + Read(1) + "...", Screen);
    }

    [Fact]
    public void EveryBlankRightWinsBothStagesWithBothStagesText()
    {
        StartGame();
        PlayStage(true);
        RunUntil(() => _parts.Contains(FirstPart(1)));
        Assert.Equal(_scene.blueKing.position.x, _scene.cameraHolder.position.x);
        PlayStage(true);
        Engine.Run(1);
        Assert.Contains("Result: You win - your choices", Screen);
        Assert.Contains("Choices: " + Read(0) + "\n\n" + Read(1) + "\n", Screen);
        Assert.Equal("win", _scene.music.clip.name);
        Assert.False(_scene.music.loop);
    }

    [Fact]
    public void MenuAfterAWinShowsTheMenuAndStartPlaysBothStagesAgainWithFreshHeartsAndWords()
    {
        StartGame();
        PlayStage(true);
        PlayStage(true);
        Engine.Run(1);
        Assert.True(Engine.Click("Menu"));
        Engine.Run(1.1f);
        Assert.DoesNotContain("Result:", Screen);
        Assert.Contains("Button: Start", Screen);
        Assert.Equal("background", _scene.music.clip.name);

        var buttons = Buttons;
        StartGame();
        Assert.Same(FirstPart(0), _parts.Last());
        Assert.Equal(3, _scene.hearts.childCount);
        Assert.All(buttons, b => Assert.True(b == null));
        PlayStage(true);
        // Waits for stage two or a result; getting no result shows that fresh hearts and words let
        // stage one pass again.
        RunUntil(() => _parts.Last() == FirstPart(1) || Screen.Contains("Result:"));
        Assert.DoesNotContain("Result:", Screen);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Main reads commands from standard input; after Quit it stops reading, so the second
        // command is never handled.
        Console.SetIn(new StringReader("click Quit\nclick Nothing\n"));
        Program.Main();
        Assert.True(Application.quitRequested);
        Assert.DoesNotContain("no button shows Nothing", _printed.ToString());
    }

    [Fact]
    public void KingsBobAndShakeAndTheTitlePulses()
    {
        var kings = new[] { _scene.redKing, _scene.blueKing };
        var width = _scene.title.sizeDelta.x;
        Engine.Run(1);
        // The title is 5% wider after 1 s and back to its width after 2 s; the kings are 1 unit
        // lower after 2 s and back at 0 after 4 s.
        Assert.Equal(width * 1.05f, _scene.title.sizeDelta.x, 0.5f);
        Engine.Run(1);
        Assert.Equal(width, _scene.title.sizeDelta.x, 0.5f);
        Assert.All(kings, king => Assert.Equal(-1, king.localPosition.y, 0.01f));
        Engine.Run(2);
        Assert.All(kings, king => Assert.Equal(0, king.localPosition.y, 0.01f));

        StartGame();
        Engine.Run(0.1f);
        Assert.All(kings, king => Assert.NotEqual(0, king.localEulerAngles.z));
    }

    [Fact]
    public void MusicFollowsTheScreenWithoutRestartingTheSameClip()
    {
        _printed.GetStringBuilder().Clear();
        // Asking for the clip already playing prints nothing, so it is not restarted.
        AudioManager.instance.PlayMusic(_scene.music.clip, true);
        Assert.Empty(_printed.ToString());

        StartGame();
        PlayStage(false);
        Assert.Equal("game over", _scene.music.clip.name);
        Assert.False(_scene.music.loop);
        Engine.Run(1);
        Assert.True(Engine.Click("Menu"));
        Assert.Equal("background", _scene.music.clip.name);
        Assert.True(_scene.music.isPlaying);
        AudioManager.instance.StopMusic();
        Assert.False(_scene.music.isPlaying);
    }

    [Fact]
    public void TextIsRevealedInProportionToTheClipsTimeAndTheBlankIsMarkedUp()
    {
        var part = FirstPart(0);
        var box = part.boxWord;
        // Before any time passes, the read text is only the trailing space.
        Assert.Equal(" ", part.GetCurrentTextRead());
        Assert.Equal(" ", box.GetCurrentTextRead());
        part.timePassed = part.sound.length / 2;
        box.timePassed = box.word.sound.length / 2;
        // Half the clip shows half the characters, rounded down; for a 9-character text that is 4.
        Assert.Equal(part.text.Substring(0, part.text.Length / 2) + " ", part.GetCurrentTextRead());
        Assert.Equal($"<u><b>{box.word.name.Substring(0, box.word.name.Length / 2)}</b></u> ", box.GetCurrentTextRead());
        part.timePassed = part.sound.length * 2;
        Assert.Equal(part.text + " ", part.GetCurrentTextRead());
        Assert.Equal($"<color=#0000bb><u><b>{box.word.name}</b></u></color> ", box.GetFullText());
    }

    [Fact]
    public void ABlankOfTypeBothTakesAnyWordTheOthersOnlyTheirOwnType()
    {
        var boxes = _scene.stages.SelectMany(s => s.sentences).SelectMany(s => s.sentenceParts).Where(p => p.hasBox).Select(p => p.boxWord).ToList();
        Assert.Contains(boxes, b => b.wordType == WordType.both);
        foreach (var box in boxes)
        {
            foreach (var word in _scene.stages[0].words)
            {
                box.SetWord(word);
                // A blank of type both accepts every word; any other blank accepts only words of
                // its own type.
                Assert.Equal(box.wordType == WordType.both || word.type == box.wordType, box.IsWordCorrect());
            }
        }
    }
}
