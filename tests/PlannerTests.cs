/*
 * Tests the tactical planner in scene "WarGame" using only the Player's clicks, drags and typing,
 * then reads back what is drawn on Screen. Each test starts a fresh player. It picks a tool by
 * pressing its button and then acts on the map. Results are found by filtering Screen on tint,
 * kind, text or rect. The "Elementos no plano" label gives the item count.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Guerra2D.Tests
{
    /// <summary>
    /// The tactical planner in scene "WarGame", played through clicks, drags and typing. The map
    /// starts at (278, 64) and the grid is 40 px at zoom 1, so (400, 200) snaps to (398, 184).
    /// </summary>
    public class PlannerTests
    {
        /// <summary>
        /// Tints the planner uses for blue symbols, red symbols and manoeuvre arrows. Tinted
        /// compares with Equals, so these must match the planner's own values.
        /// </summary>
        static readonly Color Blue = new Color(.25f, .65f, .95f), Red = new Color(.95f, .30f, .27f), Yellow = new Color(.95f, .82f, .25f);

        static Player Start() => Game.Start("WarGame");

        /// <summary>
        /// A shape drawn from several pieces gives several entries, as the four red pieces of one
        /// diamond show.
        /// </summary>
        static Drawn[] Tinted(Player player, Color tint) => player.Screen.Where(d => d.Tint.Equals(tint)).ToArray();

        /// <summary>
        /// Smallest rect that encloses all the pieces of a shape. Min and Max throw on an empty
        /// array, so it is only called where the tint is present.
        /// </summary>
        static Rect Bounds(Drawn[] items) => Rect.MinMaxRect(items.Min(d => d.Rect.xMin), items.Min(d => d.Rect.yMin), items.Max(d => d.Rect.xMax), items.Max(d => d.Rect.yMax));

        static void Place(Player player, string tool, float x, float y)
        {
            player.Press(tool);
            player.Click(x, y);
        }

        /// <summary>
        /// Gives the keyboard to the field that shows this text, then types.
        /// </summary>
        static void TypeInto(Player player, string fieldText, string typed)
        {
            // Press clicks the centre of the field to focus it. The typed text then goes after the
            // existing content, and each \b removes one character.
            player.Press(fieldText);
            player.Type(typed);
        }

        [Fact]
        public void SymbolsCarryTheirDesignation()
        {
            var player = Start();
            // (400, 200) snaps to (398, 184), and the 52×36 symbol is centred there: 398 − 26 =
            // 372 and 184 − 18 = 166.
            Place(player, "Símbolo azul", 400, 200);
            Assert.Equal(new Rect(372, 166, 52, 36), Tinted(player, Blue).Single().Rect);
            TypeInto(player, "INF", "\b\b\bMECANIZADO");
            // The three \b clear INF, and the designation field then keeps only eight characters
            // of MECANIZADO.
            Assert.True(player.Shows("MECANIZA"));
            Assert.False(player.Shows("MECANIZAD"));
            Place(player, "Símbolo vermelho", 600, 400);
            // (600 − 278)/40 = 8.05 and (400 − 64)/40 = 8.4 both round to 8, which gives the
            // centre (598, 384) checked below.
            Assert.Equal(4, Tinted(player, Red).Length);
            Rect diamond = Bounds(Tinted(player, Red));
            Assert.InRange(diamond.x + diamond.width / 2, 597.5f, 598.5f);
            Assert.InRange(diamond.y + diamond.height / 2, 383.5f, 384.5f);
            // Each symbol keeps the designation that was in the field when it was placed, so the
            // blue one still reads INF.
            Assert.Equal(new[] { "INF", "MECANIZA" }, player.Screen.Where(d => d.Kind == "Label" && d.Rect.width == 60).Select(d => d.Text));
            Assert.True(player.Shows("Elementos no plano: 2"));
        }

        [Fact]
        public void TextPlacesItsLabel()
        {
            var player = Start();
            // The text field keeps 24 characters, so the objective stops at "AL".
            TypeInto(player, "OBJ", "ECTIVO PONTE NORTE ALFA BRAVO");
            Place(player, "Texto / objetivo", 500, 300);
            var label = player.Screen.Single(d => d.Kind == "Label" && d.Text == "OBJECTIVO PONTE NORTE AL");
            // (500, 300) snaps to (518, 304), and the 120×30 label is centred there: 518 − 60 =
            // 458 and 304 − 15 = 289.
            Assert.Equal(new Rect(458, 289, 120, 30), label.Rect);
        }

        [Fact]
        public void DragToolsRunFromPressToRelease()
        {
            var player = Start();
            player.Press("Seta de manobra");
            player.Send(EventType.MouseDown, new Vector2(400, 200));
            player.Send(EventType.MouseDrag, new Vector2(610, 310));
            // While the button is held, the preview follows the unsnapped pointer.
            Assert.InRange(Bounds(Tinted(player, Yellow)).xMax, 609, 613);
            player.Send(EventType.MouseUp, new Vector2(610, 310));
            // On release both ends snap: (610 − 278)/40 = 8.3 rounds to 8 and (310 − 64)/40 = 6.15
            // rounds to 6, so the arrow runs from (398, 184) to (598, 304).
            Rect shaft = Tinted(player, Yellow).First().Rect;
            Assert.InRange(shaft.xMin, 396, 399);
            Assert.InRange(shaft.xMax, 597, 600);
            Assert.InRange(shaft.yMax, 304, 306);

            player.Press("Área retangular");
            player.Drag(400, 200, 600, 400);
            Assert.Contains(player.Screen, d => d.Rect.Equals(new Rect(398, 184, 200, 3)) && d.Tint.Equals(new Color(.35f, .8f, .42f)));
            player.Press("Área circular");
            player.Drag(400, 200, 480, 200);
            // The radius is the snapped distance from (398, 184) to (478, 184), which is 80 px, so
            // the bounds are about 160 px wide plus the stroke.
            Rect circle = Bounds(Tinted(player, new Color(.75f, .45f, .9f)));
            Assert.InRange(circle.width, 160, 166);
            Assert.True(player.Shows("Elementos no plano: 3"));
        }

        [Fact]
        public void DragReleasedOutsideMapStillLands()
        {
            var player = Start();
            player.Press("Seta de manobra");
            // A release past the map still commits and snaps: (1000 − 278)/40 = 18.05 rounds to
            // 18, which puts the tip at 998.
            player.Drag(400, 200, 1000, 300);
            Assert.True(player.Shows("Elementos no plano: 1"));
            Assert.InRange(Bounds(Tinted(player, Yellow)).xMax, 998, 1001);
            // A move with no button held adds no preview, so only the committed arrow's three
            // yellow pieces remain.
            player.Send(EventType.MouseDrag, new Vector2(700, 500));
            Assert.Equal(3, Tinted(player, Yellow).Length);
        }

        [Fact]
        public void DeleteRemovesNewestNearItem()
        {
            var player = Start();
            Place(player, "Símbolo azul", 400, 200);
            Place(player, "Símbolo vermelho", 400, 200);
            player.Press("Selecionar / apagar");
            player.Click(900, 650);
            Assert.True(player.Shows("Elementos no plano: 2"));
            // Both symbols sit at (398, 184). Only the red one, the newer of the two, is removed.
            player.Click(410, 190);
            Assert.True(player.Shows("Elementos no plano: 1"));
            Assert.Empty(Tinted(player, Red));
            Assert.Single(Tinted(player, Blue));
        }

        [Fact]
        public void DeleteHitsPointOrBoxMargin()
        {
            var player = Start();
            player.Press("Seta de manobra");
            player.Drag(400, 200, 800, 200);
            player.Press("Selecionar / apagar");
            // The arrow spans (398, 184) to (798, 184). A click between its ends and 16 px below
            // the line still removes it.
            player.Click(600, 200);
            Assert.True(player.Shows("Elementos no plano: 0"));
            Place(player, "Símbolo azul", 400, 200);
            player.Press("Selecionar / apagar");
            // The symbol's box ends at y 202. A click 19 px below that misses, while one 16 px
            // below, at 218, hits.
            player.Click(398, 221);
            Assert.True(player.Shows("Elementos no plano: 1"));
            player.Click(398, 218);
            Assert.True(player.Shows("Elementos no plano: 0"));
        }

        [Fact]
        public void UndoAndClear()
        {
            var player = Start();
            player.Press("Desfazer");
            Assert.True(player.Shows("Elementos no plano: 0"));
            Place(player, "Símbolo azul", 400, 200);
            Place(player, "Símbolo vermelho", 600, 400);
            // Undo drops only the newest item.
            player.Press("Desfazer");
            Assert.True(player.Shows("Elementos no plano: 1"));
            Assert.Empty(Tinted(player, Red));
            Place(player, "Símbolo vermelho", 600, 400);
            player.Press("Limpar");
            Assert.True(player.Shows("Elementos no plano: 0"));
            Assert.Empty(Tinted(player, Blue));
        }

        [Fact]
        public void ZoomGrowsGridUpToTwice()
        {
            var player = Start();
            var grid = new Color(.28f, .34f, .29f);
            player.Press("Zoom +");
            // One press of Zoom + widens the grid step from 40 to 44 px, so the grid line after x
            // 278 moves from 318 to 322.
            Assert.Contains(player.Screen, d => d.Tint.Equals(grid) && d.Rect.x == 322);
            Place(player, "Símbolo azul", 330, 100);
            // (330 − 278)/44 ≈ 1.18 and (100 − 64)/44 ≈ 0.82 both round to 1, which gives the
            // centre (322, 108). The symbol stays 52×36.
            Assert.Equal(new Rect(296, 90, 52, 36), Tinted(player, Blue).Single().Rect);
            // Thirteen presses at 4 px each would pass 80 px, but the step stops at 80 px.
            for (int i = 0; i < 12; i++)
                player.Press("Zoom +");
            var columns = player.Screen.Where(d => d.Tint.Equals(grid) && d.Rect.width == 1).Select(d => d.Rect.x).ToArray();
            Assert.InRange(columns[1] - columns[0], 79.9f, 80.1f);
        }

        [Fact]
        public void MissionNotesKeepTyping()
        {
            var player = Start();
            var notes = player.Screen.Single(d => d.Kind == "TextArea");
            player.Click(notes.Rect.x + 10, notes.Rect.y + 10);
            player.Type("Avançar!\b");
            // The existing notes end with "ROE:\n". The typed text follows them, and \b removes
            // the "!".
            Assert.EndsWith("ROE:\nAvançar", player.Screen.Single(d => d.Kind == "TextArea").Text);
        }

        [Fact]
        public void BackToMenuRemovesPlanner()
        {
            var player = Start();
            var texture = player.Screen.First(d => d.Texture != null).Texture;
            player.Press("Voltar ao menu");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(Object.FindFirstObjectByType<TacticalPlanner>() == null);
            // Unity's overloaded == reports destroyed objects as null, so this checks that the
            // texture was destroyed.
            Assert.True(texture == null);
        }
    }
}
