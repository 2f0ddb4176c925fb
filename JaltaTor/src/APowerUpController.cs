/*
 * Base for power-up components: each subclass names its database id and runs UsePowerUp, and all
 * of them share the one static OnPowerUpFinished event.
 */
using System;
using UnityEngine;
using JaltaTor;

public abstract class APowerUpController : MonoBehaviour
{
    public static Action OnPowerUpFinished;

    public PlayableInstance target;
    
    public abstract PowerUpDatabase.EPowerUpName PowerUpToId { get; }

    public abstract bool UsePowerUp();

    public virtual bool IsUsable
    {
        get { return true; }
    }

    public virtual void Init()
    {
        
    }
}
