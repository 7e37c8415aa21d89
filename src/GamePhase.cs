/*
 * Names four game phases: friendly and enemy deployment, battle and victory.
 */
namespace Guerra2D
{
    public enum GamePhase { FriendlyDeployment, EnemyDeployment, Battle, Victory }
}
