/*
 * Activity that drives one menu animal: Behave asks the actor for the configured state, while Init
 * and Stop perform the same reset of the actor's state. With no actor assigned, each method logs a
 * message and returns without doing anything else.
 */
using UnityEngine;
using DG.Tweening;

namespace JaltaTor
{
    public class DefaultActivity : MonoBehaviour, IActivity
    {
        public EAnimalMenuAnimationState activity;
        public AnimalMenuAnimationControlleur actor;
        public void Behave()
        {
            if (actor == null)
            {
                JALNERIA.Log("there is an activity with no actor set");
                return;
            }
            actor.RequestState(activity);
        }


        public void Init()
        {
            if (actor == null)
            {
                JALNERIA.Log("there is an activity with no actor set");
                return;
            }
            actor.ResetState();
        }

        public void Stop()
        {
            if (actor == null)
            {
                JALNERIA.Log("there is an activity with no actor set");
                return;
            }
            actor.ResetState();
        }
    }

}
