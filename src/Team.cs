/*
 * Names the two sides, friendly and enemy.
 */
namespace Guerra2D
{
    public enum Team { Friendly, Enemy }
}
