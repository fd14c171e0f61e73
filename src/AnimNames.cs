/*
 * Holds the Animator state names that Player passes to Animator.Play; values set in the inspector
 * replace these defaults.
 */
using UnityEngine;

public class AnimNames : MonoBehaviour
{
    public string PLAYER_IDLE = "Idle";
    public string PLAYER_WALK = "PlayerWalk";
    public string PLAYER_JAB = "Jab";
    public string PLAYER_CHOMP = "Chomp";
    public string PLAYER_HEADBUTT = "Headbutt";
    public string PLAYER_LICK = "Lick";
}
