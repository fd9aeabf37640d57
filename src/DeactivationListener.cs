/*
 * Animator state behaviours that react to a state transition. Two of them switch off the Animator
 * when a state is entered or exited. The third deactivates the whole GameObject on entering a
 * state, which also stops its scripts.
 */
using UnityEngine;

public class DisableAnimatorOnEnterState : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.enabled = false;
	}
}

public class DisableAnimatorOnExitState : StateMachineBehaviour
{
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.enabled = false;
	}
}

public class DisableOnEnterState : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.gameObject.SetActive(false);
	}
}
