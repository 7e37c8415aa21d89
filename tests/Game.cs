using System.Linq;
using Guerra2D;
using UnityEngine;
using Xunit;

// The stand-in engine holds global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Guerra2D.Tests
{
    /// <summary>
    /// Plays a scene through the stand-in's player, as play/ does, and reads its screen.
    /// </summary>
    internal static class Game
    {
        public static Player Start(string scene)
        {
            var player = new Player(typeof(MilitaryWarGame).Assembly);
            player.Start(scene);
            return player;
        }

        public static bool Shows(this Player player, string text) => player.Screen.Any(d => d.Text != null && d.Text.Contains(text));

        public static Drawn Find(this Player player, string text) => player.Screen.First(d => d.Text == text);

        /// <summary>
        /// Clicks the middle of the control that shows this text.
        /// </summary>
        public static void Press(this Player player, string text)
        {
            Rect r = player.Find(text).Rect;
            player.Click(r.x + r.width / 2, r.y + r.height / 2);
        }
    }
}
