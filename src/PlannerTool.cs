/*
 * Lists the planner's tools; Select removes elements instead of adding them.
 */
using UnityEngine;

namespace Guerra2D
{
    public enum PlannerTool { Select, Friendly, Enemy, Arrow, Rectangle, Circle, Text }
}
