/*
 * Drives the menu and the two-stage match flow. The menu hides the gameplay panels and plays
 * looping background music; starting the game fades those panels in and pans the camera to the
 * first king before running stage one. OnMatchFinished either pans to the second king and runs
 * stage two, or opens the end scroll with the player's choices and matching music. currentStage
 * counts from 1 while _stages is indexed from 0, so stage 1 runs _stages[0].
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class GameSequenceManager : MonoBehaviour
{
    [SerializeField]
    private GameRunner _gameRunner;

    [SerializeField]
    private CanvasGroup mainMenu;

    [SerializeField]
    private Transform redKing;

    [SerializeField]
    private Transform blueKing;

    [SerializeField]
    private Transform cameraHolder;

    [SerializeField]
    private ScrollerUI scrollerUI;

    [SerializeField]
    private CanvasGroup trainOfThought;


    [SerializeField]
    private StageData[] _stages = default;

    [SerializeField]
    private AudioClip gameOverMusic;

    [SerializeField]
    private AudioClip gameWinMusic;

    [SerializeField]
    private AudioClip backgroundMusic;

    /// <summary>
    /// Holds 1 or 2, and also decides whether BuildChoiceText includes the second stage.
    /// </summary>
    private int currentStage = 1;

    private void Start()
    {
        ShowMenu();
    }

    public void ShowMenu()
    {
        var scrollerCanvasGroup = scrollerUI.GetComponent<CanvasGroup>();
        // Zero-duration fades hide the panels at once, and input is blocked along with them.
        scrollerCanvasGroup.DOFade(0, 0);
        scrollerCanvasGroup.blocksRaycasts = false;
        scrollerCanvasGroup.interactable = false;

        trainOfThought.DOFade(0, 0);
        trainOfThought.blocksRaycasts = false;
        trainOfThought.interactable = false;

        AudioManager.instance.PlayMusic(backgroundMusic, true);

        FadeCanvasGroup(mainMenu, 1, 1);
    }

    public void StartGame()
    {
        var scrollerCanvasGroup = scrollerUI.GetComponent<CanvasGroup>();
        // Both panels fade in after a 2 s delay; input turns on when each fade starts, not when it
        // ends.
        scrollerCanvasGroup.DOFade(1, 1).SetDelay(2f).OnStart(() => {
            scrollerCanvasGroup.blocksRaycasts = true;
            scrollerCanvasGroup.interactable = true;
        });

        trainOfThought.DOFade(1, 1).SetDelay(2f).OnStart(() => {
            trainOfThought.blocksRaycasts = true;
            trainOfThought.interactable = true;
        });

        FadeCanvasGroup(mainMenu, 0, 1);

        // The stage starts only after the 3 s camera pan completes.
        cameraHolder.DOMoveX(redKing.position.x, 3).SetEase(Ease.InOutCubic).OnComplete(() => 
        {
            _gameRunner.RunGame(_stages[0]);
        });
    }

    /// <summary>
    /// Any value above 0 enables input at once, while the fade may still be running; 0 or less
    /// disables it at once.
    /// </summary>
    private void FadeCanvasGroup(CanvasGroup group, float value, float time)
    {
        if (value > 0)
        {
            group.DOFade(value, time);
            group.interactable = true;
            group.blocksRaycasts = true;
        }
        else
        {
            group.DOFade(0, time);
            group.interactable = false;
            group.blocksRaycasts = false;
        }
    }

    public void OnMatchFinished(bool won)
    {
        StartCoroutine(OnMatchFinishedCoroutine(won));
    }

    private IEnumerator OnMatchFinishedCoroutine(bool won)
    {
        if (won)
        {
            if (currentStage == 1)
            {
                currentStage = 2;
                // Stage two runs only after the pan to the other king completes.
                cameraHolder.DOMoveX(blueKing.position.x, 3).SetEase(Ease.InOutCubic).OnComplete(() => 
                {
                    _gameRunner.RunGame(_stages[1]);
                });
            }
            else
            {
                AudioManager.instance.PlayMusic(gameWinMusic, false);
                // A win adds no suffix to the choices.
                scrollerUI.OpenUp(false, BuildChoiceText(string.Empty));
                currentStage = 1;
                cameraHolder.DOMoveX(0, 3).SetEase(Ease.InOutCubic);
            }
            yield break;
        }
        else
        {
            cameraHolder.DOMoveX(0, 3).SetEase(Ease.InOutCubic);
            scrollerUI.OpenUp(true, BuildChoiceText("..."));
            currentStage = 1;
            AudioManager.instance.PlayMusic(gameOverMusic, false);
            yield return new WaitForSeconds(1f);

            cameraHolder.DOMoveX(0, 0).SetEase(Ease.InOutCubic);
        }
    }

    private string BuildChoiceText(string extraTextAtTheEnd)
    {
        string sentenceTotal = string.Empty;

        // Highlighted text holds only what was read so far, so a stage lost midway contributes
        // partial sentences along with the underlined picks.
        foreach (var sentence in _stages[0].sentences)
        {
            sentenceTotal += sentence.ConstructHighlightedSentence();
        }

        string sentenceTotal2 = string.Empty;
        foreach (var sentence in _stages[1].sentences)
        {
            sentenceTotal2 += sentence.ConstructHighlightedSentence();
        }

        // currentStage is still 2 whenever stage 2 was reached; it goes back to 1 after this text is built.
        if (currentStage == 2)
        {
            sentenceTotal += "\n\n" + sentenceTotal2;
        }

        return sentenceTotal + extraTextAtTheEnd;
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
