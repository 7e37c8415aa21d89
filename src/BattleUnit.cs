using UnityEngine;

namespace Guerra2D
{
    /// <summary>
    /// One unit on the board. It starts at its definition's full health and ready to act.
    /// </summary>
    public sealed class BattleUnit
    {
        public BattleUnit(int id, Team team, UnitDefinition definition, Vector2Int position)
        {
            Id = id;
            Team = team;
            Definition = definition;
            Position = position;
            Health = definition.MaxHealth;
        }

        public int Id { get; }
        public Team Team { get; }
        public UnitDefinition Definition { get; }

        /// <summary>
        /// Cell as (column, row) from the top left.
        /// </summary>
        public Vector2Int Position { get; set; }
        public int Health { get; set; }

        /// <summary>
        /// True once the unit has moved or attacked this turn.
        /// </summary>
        public bool Acted { get; set; }
    }
}
