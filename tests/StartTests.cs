/*
 * Checks which controller each scene creates on load, which is either the war game or the planner.
 * The header text drawn on screen shows which one is running.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Guerra2D.Tests
{
    public class StartTests
    {
        [Fact]
        public void RockDrillMakesOneWarGame()
        {
            var player = Game.Start("RockDrill");
            Assert.True(Object.FindFirstObjectByType<MilitaryWarGame>() != null);
            Assert.True(Object.FindFirstObjectByType<TacticalPlanner>() == null);
            // The header is drawn exactly once, so only one war game runs.
            Assert.Single(player.Screen, d => d.Text == "GUERRA 2D");
            Assert.True(player.Shows("Colocação — Nossas Forças"));
        }

        [Fact]
        public void WarGameMakesOnePlanner()
        {
            var player = Game.Start("WarGame");
            Assert.True(Object.FindFirstObjectByType<TacticalPlanner>() != null);
            Assert.True(Object.FindFirstObjectByType<MilitaryWarGame>() == null);
            Assert.Single(player.Screen, d => d.Text == "WAR GAME — PLANEADOR TÁTICO");
        }

        [Fact]
        public void OtherSceneMakesNeitherAndLaterLoadsMakeTheirGame()
        {
            var player = Game.Start("Menu");
            Assert.True(Object.FindFirstObjectByType<MilitaryWarGame>() == null);
            Assert.True(Object.FindFirstObjectByType<TacticalPlanner>() == null);
            // Menu draws nothing.
            Assert.Empty(player.Screen);

            player.Load("RockDrill");
            Assert.Single(player.Screen, d => d.Text == "GUERRA 2D");
            // Leaving RockDrill destroys its war game. The later load of WarGame therefore holds
            // only a planner, as the last assert checks.
            player.Press("Voltar ao menu");
            player.Load("WarGame");
            Assert.Single(player.Screen, d => d.Text == "WAR GAME — PLANEADOR TÁTICO");
            Assert.True(Object.FindFirstObjectByType<MilitaryWarGame>() == null);
        }
    }
}
