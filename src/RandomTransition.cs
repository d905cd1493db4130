/*
 * Fires the animator trigger once a random delay between min and max seconds has passed after the
 * state is entered.
 */
using UnityEngine;

public class RandomTransition : StateMachineBehaviour {
    public float min = 0.25f;
    public float max = 0.5f;

    public string transitionTrigger = "Play";

    private float triggerTime;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        triggerTime = Time.time + Random.Range(min, max);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // After the deadline the trigger is set again on every update until the state is left.
        if(Time.time > triggerTime) {
            animator.SetTrigger(transitionTrigger);
        }
    }
}
