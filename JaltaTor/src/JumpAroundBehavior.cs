/*
 * Boss behaviour asset holding a jump speed and strength, set in the inspector and read only
 * through properties.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "JumpBehavior", 
    menuName = "Data/Boss/PreShootBehaviorsParameters", 
    order = 1)
]
public class JumpAroundBehavior : BossBehavior
{
    [SerializeField]
    private float _speed;
    public float Speed
    {
        get { return _speed; }
    }
    
    [SerializeField]
    private float _strength;
    public float Strength
    {
        get { return _strength; }
    }
}
