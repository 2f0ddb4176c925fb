/*
 * Abstract base for character components that caches the required CharacterState and mirrors the
 * Model by changing its local X scale.
 */
using UnityEngine;


namespace JaltaTor
{
  /// <summary>
  /// RequireComponent keeps a CharacterState on this object, so the lookup in Awake finds one.
  /// </summary>
  [RequireComponent(typeof(CharacterState))]
  public abstract class CharacterInstance : MonoBehaviour
  {
    public GameObject Model;
    public GameObject MeshHead;

    protected CharacterState mCharacterState;

    protected virtual void Awake()
    {
      mCharacterState = GetComponent<CharacterState>();
    }

    public CharacterState CharacterState
    {
      get
      {
        return this.mCharacterState;
      }
      set
      {
        this.mCharacterState = value;
      }
    }

    public void FlipModel(int v)
    {
      this.Model.transform.SetLocalScaleX(v);
    }

    public void FlipModel()
    {
      // Negating the current X scale toggles facing, so two calls restore the original.
      this.Model.transform.SetLocalScaleX(-this.Model.transform.localScale.x);
    }
  }
}
