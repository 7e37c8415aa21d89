/*
 * Holds one planner element: its tool, two points, its label and a visibility flag.
 */
using UnityEngine;

namespace Guerra2D
{
    [System.Serializable]
    public sealed class PlannerItem
    {
        public PlannerTool Tool;
        public Vector2 A;
        public Vector2 B;
        public string Label;
        public bool Visible = true;
    }
}
