using UnityEngine;

namespace JaltaTor
{
  /// <summary>
  /// Animation events call these public methods by name, so renaming or removing one silently
  /// breaks the clips that reference it. Voice lines go through Talk and effects through
  /// PlaySoundFX.
  /// </summary>
  public class CharacterEventReceiver : MonoBehaviour
  {
    // Private variables
    PlayableInstance playableInstance;
    /// <summary>
    /// Each field below remembers the index last picked for one sound group and is passed by ref so
    /// the picker can avoid repeating it. -1 means nothing has been played yet.
    /// </summary>
    int previousTauntIndex = -1;
    /// <summary>
    /// Kept apart from previousTauntIndex so the nono and spanking taunt groups track their repeats
    /// independently.
    /// </summary>
    int previousOnoTauntIndex = -1;
    int previousRacHitMidStandIndex = -1;
    int previousRacHitLowIndex = -1;
    int previousRacHitMidIndex = -1;
    int previousRacHitLowStandIndex = -1;
    int previousLaughIndex = -1;
    int previousShootIndex = -1;
    int previousTakeOutIndex = -1;
    int previousHitHardIndex = -1;
    int previousHitSoftIndex = -1;
    int previousOnoCheerIndex = -1;

    private void Start()
    {
      // The PlayableInstance is looked up on the parent, so this component must sit on a child
      // object of it. If the parent has none, the guarded methods do nothing and the unguarded
      // ones throw.
      playableInstance = transform.parent.GetComponent<PlayableInstance>();
    }

    /// <summary>
    /// Plays a random taunt sound from the current character. Called from animations
    /// </summary>
    public void PlayRandomTauntNono()
    {
      // Events can fire before Start or while no character data is assigned, so the method returns
      // silently in those cases.
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      // Raccoon taunt
      if (playableInstance.CharacterData.RaccoonsSfx)
      {
        // The ref field is updated by the picker, so the next call can avoid repeating this taunt.
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.getRandomOnoTauntingNono(ref previousTauntIndex));
      }
    }

    /// <summary>
    /// Plays a random spanking ono sound. Called from animations
    /// </summary>
    public void PlayRandomTauntSpanking()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.getRandomOnoTauntingSpanking(ref previousOnoTauntIndex));
      }
    }

    /// <summary>
    /// Plays a random fatality splash ono sound. Called from animations
    /// </summary>
    public void PlayRandomFatalitySplash()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.RaccoonsSfx)
      {
        // No ref index is passed here, so nothing in this class stops the same fatality sound from
        // playing twice in a row.
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.getRandomFatalityOno());
      }
    }

    /// <summary>
    /// Plays a random fol rac hit sound on mid stand. Called from animations
    /// </summary>
    public void PlayRandomFolRacHitMidStand()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.RaccoonsSfx)
      {
        // Hit sounds go through PlaySoundFX, unlike the taunts, which go through Talk.
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.RaccoonsSfx.getRandomFolRacHitMidStand(ref previousRacHitMidStandIndex));
      }
    }

    /// <summary>
    /// Plays a random fol rac hit sound on low ducking. Called from animations
    /// </summary>
    public void PlayRandomFolRacHitLow()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      // The CharacterData check is repeated after the early return above, so it is always true at
      // this point.
      if (playableInstance.CharacterData
      && playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.RaccoonsSfx.getRandomFolRacHitLow(ref previousRacHitLowIndex));
      }
    }

    /// <summary>
    /// Plays a fol rac hit low sound. Called from animations
    /// </summary>
    public void PlayRacHitLow02()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData
      && playableInstance.CharacterData.RaccoonsSfx)
      {
        // A fixed clip rather than a random pick, so each animation event always plays the same
        // numbered sound.
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.FolRacHitLow02);
      }
    }

    /// <summary>
    /// Plays a fol rac hit low sound. Called from animations
    /// </summary>
    public void PlayRacHitLow03()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData
      && playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.FolRacHitLow03);
      }
    }

    /// <summary>
    /// Plays a fol rac hit low sound. Called from animations
    /// </summary>
    public void PlayRacHitLow04()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData
      && playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.FolRacHitLow04);
      }
    }

    /// <summary>
    /// Plays a fol rac hit head sound. Called from animations
    /// </summary>
    public void PlayRacHitHead02()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData
      && playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.FolRacHitHead02);
      }
    }

    /// <summary>
    /// Plays a fol rac hit head sound. Called from animations
    /// </summary>
    public void PlayRacHitHead03()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData
      && playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.FolRacHitHead03);
      }
    }

    /// <summary>
    ///  Plays a random ono head taunt sound. Called from animations
    /// </summary>
    public void PlayRandomOnoShakeHead()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData
      && playableInstance.CharacterData.RaccoonsSfx)
      {
        // No previous index is kept for this group, so repeats between calls are possible.
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.RaccoonsSfx.getRandomOnoShakeHead());
      }
    }

    /// <summary>
    /// Plays a random fol rac hit sound on mid. Called from animations
    /// </summary>
    public void PlayRandomFolRacHitMid()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.RaccoonsSfx.getRandomFolRacHitMid(ref previousRacHitMidIndex));
      }
    }

    /// <summary>
    /// Plays a random fol rac hit sound on low stand. Called from animations
    /// </summary>
    public void PlayRandomFolRacHitLowStand()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.RaccoonsSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.RaccoonsSfx.getRandomFolRacHitLowStand(ref previousRacHitLowStandIndex));
      }
    }

    /// <summary>
    /// Plays a random ono stun sound. Called from animations
    /// </summary>
    public void PlayRandomOnoRacStun()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.RaccoonsSfx)
      {
        // The stun sound is an ono voice, but it is played through PlaySoundFX instead of Talk.
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.RaccoonsSfx.getRandomOnoRacStun());
      }
    }

    /// <summary>
    /// Plays a character voice. Called from animations
    /// </summary>
    public void PlayRandomGrimaceSfx()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      // Voice clips come from VoicesSfx, not RaccoonsSfx, so a character can have either set
      // without the other.
      if (playableInstance.CharacterData.VoicesSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.VoicesSfx.getRandomGrimaceSfx());
      }
    }

    /// <summary>
    /// Plays a random ono laugh sound. Called from animations
    /// </summary>
    public void PlayRandomLaughSfx()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.VoicesSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.VoicesSfx.getRandomLaughSfx(ref previousLaughIndex));
      }
    }

    /// <summary>
    /// Plays a random ono shoot ballon sound. Called from animations
    /// </summary>
    public void PlayRandomShootBalloon()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.VoicesSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.VoicesSfx.getRandomShootBalloon(ref previousShootIndex));
      }
    }

    /// <summary>
    /// Plays a random ono take out sound. Called from animations
    /// </summary>
    public void PlayRandomTakeOut()
    {
      if (playableInstance == null
       || playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.VoicesSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.VoicesSfx.getRandomTakeOut(ref previousTakeOutIndex));
      }
    }

    /// <summary>
    /// Plays a random fol hit hard sound. Called from animations
    /// </summary>
    public void PlayRandomHitHard()
    {
      // Unlike the methods above, this does not check playableInstance for null. It throws if it
      // is called before Start or when the parent has no PlayableInstance.
      if (playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.VoicesSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.VoicesSfx.getRandomHitHard(ref previousHitHardIndex));
      }
    }

    /// <summary>
    /// Plays a random fol hit soft sound. Called from animations
    /// </summary>
    public void PlayRandomHitSoft()
    {
      // Same as PlayRandomHitHard: playableInstance is dereferenced without a null check.
      if (playableInstance.CharacterData == null)
      {
        return;
      }

      if (playableInstance.CharacterData.VoicesSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.VoicesSfx.getRandomHitSoft(ref previousHitSoftIndex));
      }
    }

    /// <summary>
    /// Plays a fol take out balloon sound. Called from animations
    /// </summary>
    public void PlayFolTakeOutBalloon()
    {
      // Gameplay sounds come from the shared SoundManager rather than the character data, so they
      // play even when the character has no data assigned.
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolTakeOutBalloon());
      }
    }

    /// <summary>
    /// Plays a fol take out launcher sound. Called from animations
    /// </summary>
    public void PlayFolTakeOutLauncher()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolTakeOutLauncher());
      }
    }

    /// <summary>
    /// Plays a fol foot step sound. Called from animations
    /// </summary>
    public void PlayFolFtstp()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolFtstp());
      }
    }

    /// <summary>
    /// Plays a fol hit on head start sound. Called from animations
    /// </summary>
    public void PlayFolHitHead()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolHitHeadStart());
      }
    }

    /// <summary>
    /// Plays a fol hit on head stand sound. Called from animations
    /// </summary>
    public void PlayFolHitHeadStand()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolHitHeadStand());
      }
    }

    /// <summary>
    /// Plays a fol racc hit on head stand sound. Called from animations
    /// </summary>
    public void PlayFolRaccHitHeadStand()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolRaccHitHeadStand());
      }
    }

    /// <summary>
    /// Plays a fol hit on head stand sound for a mid start. Called from animations
    /// </summary>
    public void PlayFolHitMidStart()
    {
      // This mid-start event reuses the head-stand clip group; there is no separate mid-start
      // group.
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolHitHeadStand());
      }
    }

    /// <summary>
    /// Plays a fol hit on head stand sound for a mid stand. Called from animations
    /// </summary>
    public void PlayFolHitMidStand()
    {
      // This mid-stand event also reuses the head-stand clip group.
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolHitHeadStand());
      }
    }

    /// <summary>
    /// Plays a fol hit on low start sound. Called from animations
    /// </summary>
    public void PlayFolHitLowStart()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolHitLowStart());
      }
    }

    /// <summary>
    /// Plays a fol hit on low stand sound. Called from animations
    /// </summary>
    public void PlayFolHitLowStand()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolHitLowStand());
      }
    }

    /// <summary>
    /// Plays a fol boss hit on head sound. Called from animations
    /// </summary>
    public void PlayFolBossStandHead()
    {
      // The boss methods do not check playableInstance or CharacterData for null. They throw if
      // either is missing, and only the BossSfx reference is tested.
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossStandHead());
      }
    }

    /// <summary>
    /// Plays a fol boss hit on low sound. Called from animations
    /// </summary>
    public void PlayFolBossStandLow()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossStandLow());
      }
    }

    /// <summary>
    /// Plays a fol boss hit on mid sound. Called from animations
    /// </summary>
    public void PlayFolBossStandMid()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossStandMid());
      }
    }

    /// <summary>
    /// Plays a fol boss taunt on laugh sound. Called from animations
    /// </summary>
    public void PlayFolBossTauntLaugh()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossTauntLaugh());
      }
    }

    /// <summary>
    /// Plays a random boss bicep taunt. Called from animations
    /// </summary>
    public void PlayFolBossTauntBicep()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossTauntBicep());
      }
    }

    /// <summary>
    /// Plays a random boss taunt looser. Called from animations
    /// </summary>
    public void PlayFolBossTauntingLooser()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossTauntLooser());
      }
    }

    /// <summary>
    /// Fixed numbered boss head hit sound, so the same clip plays on every call.
    /// </summary>
    public void PlayFolBossHitHead01()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.FolBossHitHead01);
      }
    }

    public void PlayFolBossHitHead02()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.FolBossHitHead02);
      }
    }

    public void PlayFolBossHitHead03()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.FolBossHitHead03);
      }
    }

    /// <summary>
    /// Fixed numbered boss low hit sound, so the same clip plays on every call.
    /// </summary>
    public void PlayFolBossHitLow01()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.FolBossHitLow01);
      }
    }

    public void PlayFolBossHitLow02()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.FolBossHitLow02);
      }
    }

    public void PlayFolBossHitLow03()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.FolBossHitLow03);
      }
    }

    public void PlayFolBossHitLow04()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.FolBossHitLow04);
      }
    }

    /// <summary>
    /// Picks a random mid hit without a previous index, so repeats are possible.
    /// </summary>
    public void PlayFolBossHitMid()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossHitMid());
      }
    }

    public void PlayFolBossLand()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossLand());
      }
    }

    public void PlayFolBossJump()
    {
      if (playableInstance.CharacterData.BossSfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(playableInstance.CharacterData.BossSfx.getRandomFolBossJump());
      }
    }

    /// <summary>
    /// Plays a swim sound. Called from animations
    /// </summary>
    public void PlayFolSwim()
    {
      // The swim sound is gated by the instance flag so swim animations can run silently.
      // playableInstance is not null-checked here.
      if (Singleton<SoundManager>.Instance.GameplaySfx
        && this.playableInstance.canplaySwimSong)
      {
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomFolSwim());
      }
    }

    /// <summary>
    /// Plays a dab sound. Called from animations
    /// </summary>
    public void PlayFolVictoryDab()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        // Victory dance clips use PlaySoundFXNoVariation, so they play without the variation
        // applied by PlaySoundFX.
        Singleton<SoundManager>.Instance.PlaySoundFXNoVariation(Singleton<SoundManager>.Instance.GameplaySfx.FolVictoryDab);
      }
    }

    /// <summary>
    /// Plays a jubilation sound. Called from animations
    /// </summary>
    public void PlayFolVictoryJubilation()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFXNoVariation(Singleton<SoundManager>.Instance.GameplaySfx.FolVictoryJubilation);
      }
    }

    /// <summary>
    /// Plays a backpack sound. Called from animations
    /// </summary>
    public void PlayFolVictoryBackPack()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFXNoVariation(Singleton<SoundManager>.Instance.GameplaySfx.FolVictoryBackPack);
      }
    }

    /// <summary>
    /// Plays a charleston sound. Called from animations
    /// </summary>
    public void PlayFolVictoryCharleston()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFXNoVariation(Singleton<SoundManager>.Instance.GameplaySfx.FolVictoryCharleston);
      }
    }

    /// <summary>
    /// Plays a second charleston sound. Called from animations
    /// </summary>
    public void PlayFolVictoryCharleston2()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFXNoVariation(Singleton<SoundManager>.Instance.GameplaySfx.FolVictoryCharleston2);
      }
    }

    /// <summary>
    /// Plays an electro shuffle sound. Called from animations
    /// </summary>
    public void PlayFolVictoryElectroShuffle()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFXNoVariation(Singleton<SoundManager>.Instance.GameplaySfx.FolVictoryElectroShuffle);
      }
    }

    /// <summary>
    /// Plays an irish dance sound. Called from animations
    /// </summary>
    public void PlayFolVictoryIrishDance()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        Singleton<SoundManager>.Instance.PlaySoundFXNoVariation(Singleton<SoundManager>.Instance.GameplaySfx.FolVictoryIrishDance);
      }
    }

    /// <summary>
    /// Plays a Ono Cheering sound. Called from animations
    /// </summary>
    public void PlayRandomOnoCheer()
    {
      // playableInstance and CharacterData are dereferenced without null checks. The cheer index
      // is kept in its own field so cheers avoid repeating themselves.
      if (playableInstance.CharacterData.VoicesSfx)
      {
        Singleton<SoundManager>.Instance.Talk(playableInstance.CharacterData.VoicesSfx.getRandomOnoCheer(ref previousOnoCheerIndex));
      }
    }

    /// <summary>
    /// Plays a random hit impact sound. Called from animations
    /// </summary>
    public void PlayHitImpact()
    {
      if (Singleton<SoundManager>.Instance.GameplaySfx)
      {
        // The hit impact clip comes from the shared gameplay set, so it plays the same for every
        // character.
        Singleton<SoundManager>.Instance.PlaySoundFX(Singleton<SoundManager>.Instance.GameplaySfx.getRandomHitImpact());
      }
    }
  }
}
