namespace Guerra2D
{
    /// <summary>
    /// One unit type of the palette, with its fixed combat values. Movement and Range are
    /// Manhattan distances in cells.
    /// </summary>
    public sealed class UnitDefinition
    {
        public UnitDefinition(string id, string name, string abbreviation, string description, int maxHealth, int movement, int range, int damage)
        {
            Id = id;
            Name = name;
            Abbreviation = abbreviation;
            Description = description;
            MaxHealth = maxHealth;
            Movement = movement;
            Range = range;
            Damage = damage;
        }

        /// <summary>
        /// Key of the type, for example "infantry"; it picks the symbol's icon.
        /// </summary>
        public string Id { get; }
        public string Name { get; }

        /// <summary>
        /// Short code of the type, for example "INF".
        /// </summary>
        public string Abbreviation { get; }
        public string Description { get; }
        public int MaxHealth { get; }
        public int Movement { get; }
        public int Range { get; }
        public int Damage { get; }
    }
}
