/*
 * Sets hatched on entering this state, so Egg starts walking.
 */
using UnityEngine;

public class eggState : StateMachineBehaviour {

  override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    animator.SetBool ("hatched", true);
  }
}
