// The start: builds the scene that the game's scripts expect, as the engine would load it, and plays
// it from commands on standard input, one a line: "click TEXT" or "wait SECONDS".
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the tests reach in the scene.
/// </summary>
public class Scene
{
    /// <summary>
    /// Render prints this transform's world x on every screen, so camera moves made by the scripts
    /// show in the output.
    /// </summary>
    public Transform cameraHolder;
    public Transform redKing;
    public Transform blueKing;
    public Transform mask;
    public Transform content;
    public Transform hearts;
    public RectTransform title;
    public CanvasGroup scroller;
    public CanvasGroup trainOfThought;
    public AudioSource music;
    public GameRunner runner;
    /// <summary>
    /// Read from Stage1.json and Stage2.json under Resources, in that order.
    /// </summary>
    public StageData[] stages;
}

public static class Program
{
    /// <summary>
    /// Runs one frame first, so each behaviour on an active object gets Awake and then Start before
    /// the first screen; after that the screen is printed once per command line.
    /// </summary>
    public static void Main()
    {
        var scene = BuildScene();
        Engine.Frame();
        Console.Write(Engine.Render(scene.cameraHolder));
        string line;
        // The flag is tested before each read, so a Quit clicked on one line ends the loop without
        // waiting for more input.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // At most two parts: "click Two Kings" keeps "Two Kings" whole; a blank line gives an
            // empty command, which gets the usage message.
            var command = line.Trim().Split(' ', 2);
            var argument = command.Length > 1 ? command[1] : string.Empty;
            if (command[0] == "click")
            {
                if (!Engine.Click(argument))
                {
                    Console.WriteLine("no button shows " + argument);
                }
            }
            else if (command[0] == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                // The invariant culture makes "0.5" mean half a second on any locale; Run rounds
                // to whole 1/60 s frames, so "wait 0.5" plays 30 frames and "wait 0.005" plays
                // none.
                Engine.Run(seconds);
            }
            else
            {
                Console.WriteLine("commands: click TEXT, wait SECONDS");
            }
            Console.Write(Engine.Render(scene.cameraHolder));
        }
    }

    /// <summary>
    /// Nothing wakes here: new behaviours only wait in Engine's pending list until the first
    /// Engine.Frame calls Awake and Start.
    /// </summary>
    public static Scene BuildScene()
    {
        // GameObject constructors register in Engine's static lists, so clearing them first keeps
        // a second build from carrying the old scene.
        Engine.Reset();
        var scene = new Scene();

        var audio = Make<AudioManager>("AudioManager", null);
        scene.music = Make<AudioSource>("Music", audio.transform);
        Set(audio, ("_soundAudioSource", Make<AudioSource>("Sound", audio.transform)),
            ("_unpausedSoundAudioSource", Make<AudioSource>("Unpaused Sound", audio.transform)),
            ("_musicSource", scene.music));

        scene.cameraHolder = Make<Transform>("Camera Holder", null);
        scene.redKing = King("Red King", -10);
        scene.blueKing = King("Blue King", 10);

        var sequence = Make<GameSequenceManager>("GameSequenceManager", null);
        scene.runner = Make<GameRunner>("GameRunner", null);
        // The length in seconds decides how long a non-looping source playing the clip reports
        // isPlaying.
        scene.runner.wrongAnswer = Clip("wrong", 1);
        // The value is boxed as an int, so the field must be an int or SetValue throws.
        Set(scene.runner, ("health", 3));

        var menu = Make<CanvasGroup>("Main Menu", null, typeof(RectTransform));
        scene.title = Make<RectTransform>("Title", menu.transform, typeof(TextMeshProUGUI), typeof(SquishSquashUI));
        scene.title.sizeDelta = new Vector2(400, 100);
        scene.title.GetComponent<TextMeshProUGUI>().text = "Two Kings";
        // Engine.Click matches the label's text, so "click Start" calls StartGame.
        MakeButton("Start", menu.transform).onClick.AddListener(sequence.StartGame);
        MakeButton("Quit", menu.transform).onClick.AddListener(sequence.QuitGame);

        // Prefabs lie under an inactive object, so they are neither shown nor woken.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // Line, Word Button and Heart are templates; their fields are filled here so Instantiate
        // copies them with references remapped into each clone.
        var line = Make<ScrollerLine>("Line", prefabs.transform, typeof(RectTransform));
        Set(line, ("_transparentTextUI", Make<TextMeshProUGUI>("Full Text", line.transform, typeof(RectTransform))),
            ("_readTextUI", Make<TextMeshProUGUI>("Read Text", line.transform, typeof(RectTransform))));
        var wordButton = MakeButton("Word Button", prefabs.transform).gameObject.AddComponent<TrainOfThoughtButton>();
        Set(wordButton, ("_text", wordButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));
        // The listener targets the template's own component, so a cloned button's onClick calls
        // the clone's OnClick.
        wordButton.GetComponent<Button>().onClick.AddListener(wordButton.OnClick);
        var heart = Make<Image>("Heart", prefabs.transform, typeof(RectTransform));

        var scrollerUI = Make<ScrollerUI>("Scroller", null, typeof(RectTransform), typeof(CanvasGroup));
        scene.scroller = scrollerUI.GetComponent<CanvasGroup>();
        var scrollerTransform = scrollerUI.GetComponent<RectTransform>();
        scrollerTransform.sizeDelta = new Vector2(600, 100);
        scrollerTransform.anchoredPosition = new Vector2(0, 70);
        var mask = Make<RectMask2D>("Mask", scrollerUI.transform, typeof(RectTransform));
        scene.mask = mask.transform;
        var blood = Make<Image>("Blood", scrollerUI.transform, typeof(RectTransform));
        // Inactive, so Render and Click skip it until a script activates it.
        blood.gameObject.SetActive(false);
        var endScreen = Make<CanvasGroup>("End Screen", scrollerUI.transform, typeof(RectTransform));
        // At alpha 0 the end screen and its Menu button are neither printed nor clickable.
        endScreen.alpha = 0;
        var menuButton = MakeButton("Menu", endScreen.transform);
        menuButton.onClick.AddListener(scrollerUI.CloseDown);
        menuButton.onClick.AddListener(sequence.ShowMenu);

        var words = Make<TrainOfThoughtUI>("Train Of Thought", null, typeof(RectTransform), typeof(CanvasGroup));
        scene.trainOfThought = words.GetComponent<CanvasGroup>();
        scene.content = Make<RectTransform>("Content", words.transform);
        var hearts = Make<HeartMeter>("Hearts", words.transform, typeof(RectTransform));
        scene.hearts = hearts.transform;
        hearts.healthPrefab = heart;
        Set(words, ("_buttonPrefab", wordButton), ("_content", scene.content), ("_gameRunner", scene.runner));

        Set(scrollerUI, ("_mask", mask), ("_bloodEffect", blood.transform), ("_endScreen", endScreen),
            ("_trainOfThought", scene.trainOfThought),
            ("_winLoseTitleUI", Make<TextMeshProUGUI>("Result", endScreen.transform, typeof(RectTransform))),
            ("_choiceTestUI", Make<TextMeshProUGUI>("Choices", endScreen.transform, typeof(RectTransform))),
            ("_topAnchor", Anchor("Top", scrollerTransform, 100)), ("_middleAnchor", Anchor("Middle", scrollerTransform, 0)),
            ("_botAnchor", Anchor("Bottom", scrollerTransform, -100)), ("_textLinePrefab", line));

        // Resources.Load throws if a file is absent, which stops the build before any frame runs.
        scene.stages = new[] { Resources.Load<StageData>("Stage1"), Resources.Load<StageData>("Stage2") };
        Set(sequence, ("_gameRunner", scene.runner), ("mainMenu", menu), ("redKing", scene.redKing),
            ("blueKing", scene.blueKing), ("cameraHolder", scene.cameraHolder), ("scrollerUI", scrollerUI),
            ("trainOfThought", scene.trainOfThought), ("_stages", scene.stages), ("gameOverMusic", Clip("game over", 20)),
            ("gameWinMusic", Clip("win", 20)), ("backgroundMusic", Clip("background", 60)));

        var runner = scene.runner;
        runner.healthInitlizedEvent.AddListener(hearts.InitalizeHealth);
        runner.healthChangedEvent.AddListener(hearts.ChangeHealth);
        runner.activeSentenceChangedEvent.AddListener(scrollerUI.ChangeSentence);
        runner.activeSentenceBeingReadEvent.AddListener(scrollerUI.RefreshSentence);
        runner.trainOfThoughtInteractableEvent.AddListener(words.ToggleButtonsInteractable);
        runner.gameFinishedEvent.AddListener(sequence.OnMatchFinished);
        runner.setWordsEvent.AddListener(words.Populate);
        words.onButtonClickedEvent.AddListener(runner.ChooseWord);
        foreach (var king in new[] { scene.redKing, scene.blueKing })
        {
            // Each pass gets its own king variable, so each lambda punches its own king;
            // GetComponent runs on every event.
            runner.sentencePartChangedEvent.AddListener(part => king.GetComponent<Springer>().PunchRotation());
            runner.wordBoxReactionEvent.AddListener(king.GetComponent<KingAnimationReaction>().React);
        }
        return scene;
    }

    private static T Make<T>(string name, Transform parent, params Type[] more) where T : Component
    {
        // T goes last; for Transform or RectTransform, GetComponent<T> returns the object's own
        // transform, components[0].
        var gameObject = new GameObject(name, more.Append(typeof(T)).ToArray());
        // The constructor made the object a root; SetParent moves it under parent, or with null
        // re-adds it as the last root.
        gameObject.transform.SetParent(parent);
        return gameObject.GetComponent<T>();
    }

    private static Transform King(string name, float x)
    {
        var king = Make<Transform>(name, null, typeof(Animator), typeof(KingAnimationReaction), typeof(Springer));
        king.localPosition = new Vector3(x, 0, 0);
        return king;
    }

    private static Button MakeButton(string text, Transform parent)
    {
        var button = Make<Button>(text, parent, typeof(RectTransform));
        Make<TextMeshProUGUI>("Button", button.transform, typeof(RectTransform)).text = text;
        return button;
    }

    private static RectTransform Anchor(string name, Transform scroller, float y)
    {
        // Even with no extra types the anchor gets a RectTransform, since T itself is
        // RectTransform; y is local to the scroller.
        var anchor = Make<RectTransform>(name, scroller);
        anchor.anchoredPosition = new Vector2(0, y);
        return anchor;
    }

    private static AudioClip Clip(string name, float length)
    {
        return new AudioClip { name = name, length = length };
    }

    // Fills serialized fields, private ones too, as the engine does when it loads the scene.
    private static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            // The field is looked up on the runtime type; a base class's private field or a wrong
            // name gives null from GetField, so SetValue throws NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
