/*
 * Plays the attached timeline, waits its full duration, then marks the intro ended in player data
 * and navigates to the main menu.
 */
using System.Collections;
using JaltaTor;
using UnityEngine;
using UnityEngine.Playables;

public class IntroSequence : MonoBehaviour
{
    private PlayableDirector mPlayableDirector;

    private void Awake()
    {
        // Awake runs before Start, so the director is assigned before Play is called.
        mPlayableDirector = GetComponent<PlayableDirector>();
    }

    public IEnumerator Start()
    {
        mPlayableDirector.Play();

        // The director's duration is a double in seconds, hence the cast for WaitForSeconds.
        yield return new WaitForSeconds((float)mPlayableDirector.duration);

        DataManager.Instance.PlayerData.IntroEnded();
        GameManager.Instance.NavigateToState(StateMachineState.MENU_MAINMENU);

    }
}
