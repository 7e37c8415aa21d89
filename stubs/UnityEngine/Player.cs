// Stands in for the Unity engine: the player loop that starts a game, sends it input and keeps what it drew.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Player
    {
        readonly Assembly game;
        Vector2 mouse;

        public Player(Assembly game) => this.game = game;

        /// <summary>What the last Repaint drew.</summary>
        public IReadOnlyList<Drawn> Screen { get; private set; } = new List<Drawn>();

        /// <summary>
        /// Starts the game: runs the start-up calls made for before the first scene load, loads the scene,
        /// runs those made for after it, then repaints.
        /// </summary>
        public void Start(string scene)
        {
            GUIUtility.keyboardControl = 0;
            SceneManager.ForgetListeners();
            StartUps(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadScene(scene);
            SceneManager.ApplyPendingLoad();
            StartUps(RuntimeInitializeLoadType.AfterSceneLoad);
            Repaint();
        }

        /// <summary>Loads another scene later on, as a menu of the host's would, then repaints.</summary>
        public void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            SceneManager.ApplyPendingLoad();
            Repaint();
        }

        void StartUps(RuntimeInitializeLoadType when)
        {
            var startUps = game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == when);
            foreach (var method in startUps)
                method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public void Click(float x, float y)
        {
            Send(EventType.MouseDown, new Vector2(x, y));
            Send(EventType.MouseUp, new Vector2(x, y));
        }

        public void Drag(float x1, float y1, float x2, float y2)
        {
            Send(EventType.MouseDown, new Vector2(x1, y1));
            Send(EventType.MouseDrag, new Vector2(x2, y2));
            Send(EventType.MouseUp, new Vector2(x2, y2));
        }

        public void Type(string text)
        {
            foreach (char c in text)
                Send(EventType.KeyDown, mouse, c);
        }

        /// <summary>
        /// One input event goes to every live behaviour's OnGUI; a scene load asked for meanwhile
        /// then takes effect, and a Repaint follows. A mouse-down first takes the keyboard from any field.
        /// </summary>
        public void Send(EventType type, Vector2 position, char character = '\0')
        {
            mouse = position;
            if (type == EventType.MouseDown)
                GUIUtility.keyboardControl = 0;
            Dispatch(new Event { type = type, mousePosition = position, character = character });
            SceneManager.ApplyPendingLoad();
            Repaint();
        }

        void Repaint()
        {
            GUI.drawn = new List<Drawn>();
            Dispatch(new Event { type = EventType.Repaint, mousePosition = mouse });
            Screen = GUI.drawn;
        }

        static void Dispatch(Event e)
        {
            foreach (var behaviour in SceneManager.objects.ToArray().SelectMany(o => o.components.ToArray()).OfType<MonoBehaviour>())
            {
                if (behaviour.destroyed)
                    continue;
                Event.current = e;
                GUI.Reset();
                GameObject.Message(behaviour, "OnGUI");
            }
        }
    }
}
