using UnityEngine;

public class playerState : StateMachineBehaviour {

  GameController gameController;

  //OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
  override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    // Clear jumping on entry so the next tap can start another jump.
    animator.SetBool ("jumping", false);
  }
}
