// Stand-in for the Unity engine's player loop, renderer and input: frames of a fixed 1/60 s of game
// time, the screen printed as text, and a click on a button by the text it shows.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroying = new List<Object>();

        private static int _frame;

        /// <summary>
        /// Empties the scene and sets game time back to 0, as loading a new scene does.
        /// </summary>
        public static void Reset()
        {
            roots.Clear();
            pending.Clear();
            starting.Clear();
            coroutines.Clear();
            destroying.Clear();
            DOTween.tweens.Clear();
            Time.time = 0;
            Application.quitRequested = false;
            AudioListener.pause = false;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < (int)System.Math.Round(seconds * 60); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            _frame++;
            Time.deltaTime = 1f / 60;
            Time.time += Time.deltaTime;
            Awake(pending);
            foreach (var behaviour in starting.ToList())
            {
                starting.Remove(behaviour);
                if (!behaviour.destroyed)
                {
                    Call(behaviour, "Start");
                }
            }
            DOTween.Update(Time.deltaTime);
            foreach (var coroutine in coroutines.ToList().Where(c => !c.endOfFrame && c.lastFrame != _frame && c.resumeAt <= Time.time))
            {
                Step(coroutine);
            }
            foreach (var coroutine in coroutines.Where(c => c.endOfFrame).ToList())
            {
                Step(coroutine);
            }
            foreach (var obj in destroying.ToList())
            {
                Kill(obj);
            }
            destroying.Clear();
        }

        /// <summary>
        /// Awake once for each behaviour of an active object; Start follows before the next frame.
        /// </summary>
        internal static void Awake(IEnumerable<MonoBehaviour> behaviours)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy && pending.Remove(behaviour))
                {
                    Call(behaviour, "Awake");
                    starting.Add(behaviour);
                }
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            coroutine.lastFrame = _frame;
            if (coroutine.stopped || coroutine.owner.destroyed || !coroutine.routine.MoveNext() || coroutine.stopped)
            {
                coroutines.Remove(coroutine);
                return;
            }
            var wait = coroutine.routine.Current;
            coroutine.endOfFrame = wait is WaitForEndOfFrame;
            coroutine.resumeAt = Time.time + (wait is WaitForSeconds seconds ? seconds.seconds : 0);
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }

        // A destroyed object leaves its parent; it, its children and their components end.
        private static void Kill(Object obj)
        {
            if (obj is GameObject gameObject && !gameObject.destroyed)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                roots.Remove(gameObject);
                End(gameObject);
            }
            obj.destroyed = true;
        }

        private static void End(GameObject gameObject)
        {
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            gameObject.transform.children.ForEach(child => End(child.gameObject));
        }

        /// <summary>
        /// Every visible text, with its colour where one was set, and every visible image by its
        /// object's name, in hierarchy order; then where the camera is.
        /// </summary>
        public static string Render(Transform camera)
        {
            var screen = new StringBuilder($"-- {Time.time:0.00} s, camera x {camera.position.x:0.00}\n");
            foreach (var (component, _) in roots.SelectMany(root => Visible(root, true)))
            {
                if (component is TextMeshProUGUI text && !string.IsNullOrEmpty(text.text))
                {
                    screen.AppendLine($"  {component.gameObject.name}: {text.text}{(text.colorSet ? " " + text.color : string.Empty)}");
                }
                else if (component is Image)
                {
                    screen.AppendLine($"  [{component.gameObject.name}]");
                }
            }
            return screen.ToString();
        }

        /// <summary>
        /// Clicks the first visible, interactable button showing the text; false where there is none.
        /// </summary>
        public static bool Click(string label)
        {
            var button = roots.ToList().SelectMany(root => Visible(root, true))
                .Where(v => v.enabled && v.component is Button { interactable: true })
                .Select(v => (Button)v.component)
                .FirstOrDefault(b => Visible(b.gameObject, true).Any(v => v.component is TextMeshProUGUI text && text.text == label));
            button?.onClick.Invoke();
            return button is not null;
        }

        // Objects not under an inactive one or a CanvasGroup at alpha 0; enabled while no CanvasGroup
        // above locks them.
        private static IEnumerable<(Component component, bool enabled)> Visible(GameObject gameObject, bool enabled)
        {
            var group = gameObject.GetComponent<CanvasGroup>();
            if (!gameObject.activeSelf || group is { alpha: <= 0 })
            {
                yield break;
            }
            enabled &= group is null || group.interactable && group.blocksRaycasts;
            foreach (var component in gameObject.components)
            {
                yield return (component, enabled);
            }
            foreach (var child in gameObject.transform.children.ToList())
            {
                foreach (var visible in Visible(child.gameObject, enabled))
                {
                    yield return visible;
                }
            }
        }
    }
}
