/*
 * Plays the RockDrill war game by clicking palette buttons and board cells, then checks the drawn
 * labels, symbol textures and status messages. Cell maps board coordinates to screen rects.
 * Battle, Approach and Duel build on each other to reach states deep in a match: deployment, then
 * closing in, then trading hits. Units are found by the health labels and 96-px symbol textures
 * whose corners lie inside a cell.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Guerra2D.Tests
{
    /// <summary>
    /// The war game in scene "RockDrill", played through clicks on its buttons and board cells.
    /// </summary>
    public class WarGameTests
    {
        /// <summary>
        /// Outline colour of the unit symbols, read back from texture pixels.
        /// </summary>
        static readonly Color Border = new Color(0.04f, 0.06f, 0.08f, 1f);

        /// <summary>
        /// Cells are 23 px squares starting at (334.2, 147). For example, column 35 starts at 334.2
        /// + 35 × 23 = 1139.2.
        /// </summary>
        static Rect Cell(int column, int row) => new Rect(334.2f + 23 * column, 147 + 23 * row, 23, 23);

        static Player Start() => Game.Start("RockDrill");

        static void ClickCell(Player player, int column, int row) => player.Click(Cell(column, row).x + 11.5f, Cell(column, row).y + 11.5f);

        /// <summary>
        /// Returns the text of the health label whose top-left corner lies in the cell, or null if
        /// there is none.
        /// </summary>
        static string HealthAt(Player player, int column, int row) =>
            player.Screen.FirstOrDefault(d => d.Text?.EndsWith(" PV") == true && Cell(column, row).Contains(new Vector2(d.Rect.x, d.Rect.y)))?.Text;

        /// <summary>
        /// First throws when the cell shows no symbol.
        /// </summary>
        static Texture2D SymbolAt(Player player, int column, int row) =>
            (Texture2D)player.Screen.First(d => d.Texture?.width == 96 && Cell(column, row).Contains(new Vector2(d.Rect.x, d.Rect.y))).Texture;

        /// <summary>
        /// A unit on row 0 acts: select it at one column, then click another column of row 0.
        /// </summary>
        static void Act(Player player, int from, int to)
        {
            // The second click moves the unit or attacks, depending on what occupies the target
            // cell.
            ClickCell(player, from, 0);
            ClickCell(player, to, 0);
        }

        /// <summary>
        /// Blue recon at (4,0), red recon at (35,0), and a red infantry at (39,19) if asked; the battle starts.
        /// </summary>
        static Player Battle(bool secondRed = false)
        {
            var player = Start();
            player.Press("Reconhecimento");
            ClickCell(player, 4, 0);
            player.Press("Concluir colocação azul");
            // The extra red unit keeps the enemy count above zero after its recon falls, so the
            // battle goes on.
            if (secondRed)
                ClickCell(player, 39, 19);
            player.Press("Reconhecimento");
            ClickCell(player, 35, 0);
            player.Press("Concluir colocação vermelha e iniciar batalha");
            return player;
        }

        /// <summary>
        /// The recons close in over three turns, blue at (18,0) and red at (20,0), and blue is to play.
        /// </summary>
        static Player Approach(bool secondRed = false)
        {
            var player = Battle(secondRed);
            // Each move stays within the recon's MOV 6. Blue goes 4→10→16→18 and red goes
            // 35→29→23→20, ending two columns apart, which is inside ALC 2.
            foreach (var (blue, red) in new[] { (new[] { 4, 10 }, new[] { 35, 29 }), (new[] { 10, 16 }, new[] { 29, 23 }), (new[] { 16, 18 }, new[] { 23, 20 }) })
            {
                Act(player, blue[0], blue[1]);
                player.Press("Terminar turno");
                Act(player, red[0], red[1]);
                player.Press("Terminar turno");
            }
            return player;
        }

        /// <summary>
        /// After blue's first hit, red and blue trade hits until blue's third hit.
        /// </summary>
        static void Duel(Player player)
        {
            // Each round, red hits blue once and blue hits red once. At 3 damage per hit, red goes
            // from 5 to 2 to destroyed, and blue goes from 8 to 5 to 2.
            for (int i = 0; i < 2; i++)
            {
                player.Press("Terminar turno");
                Act(player, 20, 18);
                player.Press("Terminar turno");
                Act(player, 18, 20);
            }
        }

        static void AssertNewMatch(Player player)
        {
            // A new match is back in blue deployment, with both sides empty and no health labels
            // left.
            Assert.True(player.Shows("Colocação — Nossas Forças"));
            Assert.True(player.Shows("NOSSAS FORÇAS\n0/20"));
            Assert.True(player.Shows("INIMIGO\n0/20"));
            Assert.DoesNotContain(player.Screen, d => d.Text != null && d.Text.EndsWith(" PV"));
        }

        [Fact]
        public void PaletteSelectsType()
        {
            var player = Start();
            player.Press("Blindados");
            Assert.True(player.Shows("Blindados selecionada."));
            // Only the selected palette button is tinted.
            Assert.Equal(new Color(0.75f, 0.82f, 0.43f), player.Find("Blindados").Tint);
            Assert.Equal(Color.white, player.Find("Infantaria").Tint);
            ClickCell(player, 0, 0);
            // Armour deploys with 16 PV. The default type, infantry, has 10.
            Assert.Equal("16 PV", HealthAt(player, 0, 0));
        }

        [Fact]
        public void DeployPlacesUnitWithSymbol()
        {
            var player = Start();
            ClickCell(player, 2, 3);
            Assert.Equal("10 PV", HealthAt(player, 2, 3));
            Assert.True(player.Shows("NOSSAS FORÇAS\n1/20"));
            var symbol = SymbolAt(player, 2, 3);
            Assert.Equal(Border, symbol.GetPixel(10, 20));
            Assert.Equal(Border, symbol.GetPixel(48, 48));
            // The border is drawn inside the texture and its corner is transparent.
            Assert.Equal(0f, symbol.GetPixel(5, 5).a);
        }

        [Fact]
        public void DeploymentRefusals()
        {
            var player = Start();
            ClickCell(player, 5, 0);
            Assert.True(player.Shows("As Nossas Forças só podem ser colocadas nas primeiras cinco colunas azuis."));
            // i % 5 and i / 5 fill columns 0 to 4 of rows 0 to 3, which is twenty units. The click
            // at (0, 4) is then refused.
            for (int i = 0; i < 20; i++)
                ClickCell(player, i % 5, i / 5);
            Assert.True(player.Shows("NOSSAS FORÇAS\n20/20"));
            ClickCell(player, 0, 4);
            Assert.True(player.Shows("Limite de 20 unidades atingido."));
            Assert.Null(HealthAt(player, 0, 4));

            player.Press("Concluir colocação azul");
            // Once red is deploying, blue units can't be selected or changed.
            ClickCell(player, 0, 0);
            Assert.True(player.Shows("Esta unidade pertence ao outro jogador e não pode ser alterada."));
            ClickCell(player, 4, 5);
            Assert.True(player.Shows("O Inimigo só pode ser colocado nas últimas cinco colunas vermelhas."));
            Assert.True(player.Shows("INIMIGO\n0/20"));
        }

        [Fact]
        public void RepositionMovesOwnUnit()
        {
            var player = Start();
            ClickCell(player, 0, 0);
            // Clicking an own unit selects it instead of placing a new one. The next click on an
            // empty cell moves it.
            ClickCell(player, 0, 0);
            ClickCell(player, 3, 5);
            Assert.True(player.Shows("Infantaria reposicionada."));
            Assert.Equal("10 PV", HealthAt(player, 3, 5));
            Assert.Null(HealthAt(player, 0, 0));
            Assert.True(player.Shows("NOSSAS FORÇAS\n1/20"));
        }

        [Fact]
        public void RemoveNeedsOwnSelectedUnit()
        {
            var player = Start();
            ClickCell(player, 0, 0);
            ClickCell(player, 1, 0);
            // Both clicks placed units, so nothing is selected. The button is disabled, and
            // pressing it removes nothing.
            Assert.False(player.Find("Remover unidade selecionada").Enabled);
            player.Press("Remover unidade selecionada");
            Assert.True(player.Shows("NOSSAS FORÇAS\n2/20"));
            ClickCell(player, 0, 0);
            player.Press("Remover unidade selecionada");
            Assert.True(player.Shows("Infantaria removida da colocação."));
            Assert.Null(HealthAt(player, 0, 0));
            Assert.Equal("10 PV", HealthAt(player, 1, 0));
        }

        [Fact]
        public void ClearRemovesOnlyActiveSide()
        {
            var player = Start();
            ClickCell(player, 0, 0);
            player.Press("Concluir colocação azul");
            ClickCell(player, 35, 0);
            ClickCell(player, 36, 0);
            player.Press("Limpar a colocação deste jogador");
            Assert.True(player.Shows("INIMIGO\n0/20"));
            Assert.True(player.Shows("NOSSAS FORÇAS\n1/20"));
            Assert.Equal("10 PV", HealthAt(player, 0, 0));
        }

        [Fact]
        public void FinishDeploymentPassesToRedThenBattle()
        {
            var player = Start();
            // Finishing with no unit placed is refused, and blue stays active.
            player.Press("Concluir colocação azul");
            Assert.True(player.Shows("Colocação — Nossas Forças"));
            ClickCell(player, 0, 0);
            player.Press("Concluir colocação azul");
            Assert.True(player.Shows("Colocação — Inimigo"));
            ClickCell(player, 37, 2);
            var diamond = SymbolAt(player, 37, 2);
            // Red symbols have a different outline. Border shows near the bottom middle, and the
            // pixel where blue's border lies is transparent.
            Assert.Equal(Border, diamond.GetPixel(48, 88));
            Assert.Equal(0f, diamond.GetPixel(10, 20).a);
            player.Press("Concluir colocação vermelha e iniciar batalha");
            Assert.True(player.Shows("Batalha — Turno 1: Nossas Forças"));
        }

        [Fact]
        public void MoveWithinRangeUsesAction()
        {
            var player = Battle();
            ClickCell(player, 4, 0);
            // 45 matches the board cells whose column distance plus row distance from (4, 0) is at
            // most 6, without the unit's own cell: 10 + 10 + 9 + 7 + 5 + 3 + 1.
            Assert.Equal(45, player.Screen.Count(d => d.Tint.Equals(new Color(0.20f, 0.52f, 0.28f))));
            ClickCell(player, 10, 0);
            Assert.True(player.Shows("Reconhecimento movimentou-se e concluiu a sua ação."));
            Assert.Equal("8 PV", HealthAt(player, 10, 0));
            Assert.Null(HealthAt(player, 4, 0));
            // A unit that has acted can't be selected again this turn, so it stays at column 10.
            Act(player, 10, 11);
            Assert.True(player.Shows("Escolha uma unidade da equipa ativa que ainda não tenha atuado."));
            Assert.Equal("8 PV", HealthAt(player, 10, 0));
        }

        [Fact]
        public void BattleRefusals()
        {
            var player = Battle();
            ClickCell(player, 20, 5);
            Assert.True(player.Shows("Nenhuma unidade nessa célula."));
            ClickCell(player, 35, 0);
            Assert.True(player.Shows("Não pode selecionar uma unidade adversária como unidade ativa."));
            // Seven columns exceeds MOV 6. The recon stays selected, so the next click on the red
            // recon is taken as an attack from 31 columns away.
            Act(player, 4, 11);
            Assert.True(player.Shows("Movimento inválido: destino ocupado ou fora do alcance de movimento."));
            ClickCell(player, 35, 0);
            Assert.True(player.Shows("O alvo está fora do alcance desta unidade."));
            Assert.Equal("8 PV", HealthAt(player, 35, 0));
        }

        [Fact]
        public void AttackDamagesThenDestroys()
        {
            var player = Approach(secondRed: true);
            Act(player, 18, 20);
            // A recon hit does 3 damage: 8 becomes 5.
            Assert.True(player.Shows("Reconhecimento atacou Reconhecimento: 5 PV restantes."));
            Assert.Equal("5 PV", HealthAt(player, 20, 0));
            Duel(player);
            Assert.True(player.Shows("Reconhecimento destruiu Reconhecimento."));
            Assert.Null(HealthAt(player, 20, 0));
            // The red unit at (39, 19) remains, so the battle doesn't end.
            Assert.True(player.Shows("INIMIGO\n1/20"));
            Assert.Equal("2 PV", HealthAt(player, 18, 0));
        }

        [Fact]
        public void EndTurnPassesAndReadiesUnits()
        {
            var player = Battle();
            Act(player, 4, 10);
            player.Press("Terminar turno");
            Assert.True(player.Shows("Batalha — Turno 1: Inimigo"));
            player.Press("Terminar turno");
            Assert.True(player.Shows("Batalha — Turno 2: Nossas Forças"));
            ClickCell(player, 10, 0);
            // After both sides end their turns, the recon that moved can act again.
            Assert.True(player.Shows("Reconhecimento selecionada: MOV 6, ALC 2."));
        }

        [Fact]
        public void VictoryThenNewMatch()
        {
            var player = Approach();
            Act(player, 18, 20);
            Duel(player);
            // Without a second red unit, destroying the red recon leaves the enemy with no units
            // and ends the battle.
            Assert.True(player.Shows("Fim da batalha"));
            Assert.True(player.Shows("VITÓRIA DAS NOSSAS FORÇAS"));
            player.Press("Nova partida");
            AssertNewMatch(player);
        }

        [Fact]
        public void RestartDuringBattle()
        {
            var player = Battle();
            player.Press("Reiniciar partida");
            AssertNewMatch(player);
        }

        [Fact]
        public void BackToMenuDestroysControllerAndTextures()
        {
            var player = Start();
            ClickCell(player, 0, 0);
            // Collects every texture drawn once a unit exists. Each must read as null after
            // leaving, which means it was destroyed.
            var textures = player.Screen.Where(d => d.Texture != null).Select(d => d.Texture).Distinct().ToList();
            player.Press("Voltar ao menu");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(Object.FindFirstObjectByType<MilitaryWarGame>() == null);
            Assert.All(textures, t => Assert.True(t == null));
            Assert.Empty(player.Screen);
        }
    }
}
