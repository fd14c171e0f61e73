/*
 * Asset holding one enemy's stats, sprite, player layer mask and reward type, created from the
 * Enemy asset menu; Enemy copies these values in Start.
 */
using UnityEngine;

[CreateAssetMenu(fileName="EnemyScriptObj", menuName="Enemy", order=1)]
public class EnemyScriptObj : ScriptableObject
{
    public float health;
    public float damage;
    public Sprite sprite;
    public LayerMask playerMask = 0;
    public float walkSpeed;
    public float attackSpeed;
    public Texture2D powerUpSprite;
    public enemyType type;
    
    public enum enemyType
    {
        Milk,
        Cake,
        Spinach,
        EnergyDrink,
        PlaceHolder
    }
    
}
