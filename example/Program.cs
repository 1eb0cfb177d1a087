// The start: does Unity's part for the scripts in src/. It makes the launch object, registers a builder
// for each scene that makes the objects its script's fields name and sets them (as Unity's
// serialization does), loads the menu, then reads clicks from standard input, a line each, and prints
// the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using _Scripts;
using _ScriptableObjects.Card;
using _ScriptableObjects.Deck;

namespace Example
{
    public static class Program
    {
        private static readonly string[] Ranks = "A 2 3 4 5 6 7 8 9 10 J Q K".Split(' ');
        private const string Suits = "♥♠♦♣";
        private static readonly string[] Prefabs = { "_cardPrefab", "_volumeIndicator" };

        /// <summary>
        /// The table's deck asset, made once at launch as Unity loads an asset once.
        /// </summary>
        public static DeckObject Deck;

        /// <summary>
        /// The script of the scene on screen.
        /// </summary>
        public static MonoBehaviour Scene;

        public static void Main()
        {
            Launch();
            PrintScreen();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Click(line))
                {
                    Console.WriteLine("No click named \"" + line + "\" here.");
                }
                PrintScreen();
            }
        }

        /// <summary>
        /// Registers the scenes (build indices 0 menu, 1 table, 2 market, 3 settings, 4 tutorial),
        /// makes the object that holds GeneralManager and SoundManager, builds the menu and runs it.
        /// </summary>
        public static void Launch()
        {
            Deck = MakeDeck();
            var scripts = new[] { typeof(MenuManager), typeof(GameManager), typeof(MarketManager), typeof(SettingsManager), typeof(TutorialManager) };
            for (var i = 0; i < scripts.Length; i++)
            {
                var script = scripts[i];
                SceneManager.Builders[i] = () => Build(script);
            }

            var managers = new GameObject("Managers");
            var sound = managers.AddComponent<SoundManager>();
            sound.MusicSource = managers.AddComponent<AudioSource>();
            sound.SfxSource = managers.AddComponent<AudioSource>();
            foreach (var clip in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            {
                clip.SetValue(sound, new AudioClip { name = clip.Name });
            }
            managers.AddComponent<GeneralManager>();
            SceneManager.Builders[0]();
            Engine.Run();
        }

        /// <summary>
        /// Runs the scene script's OnClick_ method that the line names, in any case, with its
        /// argument, then the frames until nothing waits. False when the line names none.
        /// </summary>
        public static bool Click(string line)
        {
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var method = Clicks().FirstOrDefault(m => words.Length > 0 && m.GetParameters().Length == words.Length - 1
                && m.Name.Equals("OnClick_" + words[0], StringComparison.OrdinalIgnoreCase));
            if (method == null)
            {
                return false;
            }
            method.Invoke(Scene, method.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType)).ToArray());
            Engine.Run();
            return true;
        }

        private static IEnumerable<MethodInfo> Clicks()
        {
            return Scene.GetType().GetMethods().Where(m => m.Name.StartsWith("OnClick_", StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<FieldInfo> Fields(Type script)
        {
            return script.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        private static void Build(Type script)
        {
            var back = new Sprite { name = "back" };
            Scene = (MonoBehaviour)new GameObject(script.Name).AddComponent(script);
            foreach (var field in Fields(script))
            {
                var type = field.FieldType;
                field.SetValue(Scene,
                    type == typeof(DeckObject) ? Deck :
                    type == typeof(Sprite) ? back :
                    type == typeof(AnimationCurve) ? AnimationCurve.Linear(0, 0, 1, 1) :
                    type == typeof(Transform) ? new GameObject(field.Name).transform :
                    type == typeof(GameObject) ? MakeObject(field.Name, back) :
                    new GameObject(field.Name).AddComponent(type));
            }
        }

        /// <summary>
        /// A panel, or an inactive prefab: the card prefab shows the back and holds Card.
        /// </summary>
        private static GameObject MakeObject(string name, Sprite back)
        {
            var gameObject = new GameObject(name);
            if (name == "_cardPrefab")
            {
                gameObject.AddComponent<SpriteRenderer>().sprite = back;
                gameObject.AddComponent<Card>().CardBackSprite = back;
            }
            gameObject.SetActive(!Prefabs.Contains(name));
            return gameObject;
        }

        private static DeckObject MakeDeck()
        {
            var deck = new DeckObject { Cards = new List<CardObject>() };
            foreach (CardObject.CardClass suit in Enum.GetValues(typeof(CardObject.CardClass)))
            {
                for (var rank = 1; rank <= 13; rank++)
                {
                    var points = Math.Min(rank, 10);
                    deck.Cards.Add(new CardObject
                    {
                        CurrentCardClass = suit, Value = rank, Points = points, AltPoints = rank == 1 ? 11 : points,
                        Sprite = new Sprite { name = Ranks[rank - 1] + Suits[(int)suit] },
                    });
                }
            }
            return deck;
        }

        /// <summary>
        /// Each active object that the scene script names: texts with their text, buttons enabled or
        /// not, panels by name, hands and bars as a count with the cards' sprites (the deck as a
        /// count only); then the clicks the scene offers.
        /// </summary>
        public static void PrintScreen()
        {
            Console.WriteLine("[" + Scene.GetType().Name + "]");
            foreach (var field in Fields(Scene.GetType()))
            {
                var value = field.GetValue(Scene);
                var gameObject = value as GameObject ?? (value as Component)?.gameObject;
                if (gameObject == null || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                var line = "  " + field.Name.TrimStart('_');
                if (value is Text text)
                {
                    line += ": " + text.text;
                }
                if (value is Button button)
                {
                    line += button.enabled ? " (enabled)" : " (disabled)";
                }
                if (value is Transform transform)
                {
                    var sprites = transform.Cast<Transform>().Select(c => c.GetComponent<SpriteRenderer>()?.sprite.name)
                        .Where(n => n != null && transform.childCount < 20);
                    line += ": " + string.Join(" ", sprites.Prepend(transform.childCount.ToString()));
                }
                Console.WriteLine(line);
            }
            Console.WriteLine("  clicks: " + string.Join(", ", Clicks().Select(m => m.Name.Substring(8) + (m.GetParameters().Length > 0 ? " <amount>" : ""))));
        }
    }
}
