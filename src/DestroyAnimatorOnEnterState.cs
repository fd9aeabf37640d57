/*
 * Removes just the Animator component, keeping the GameObject, when the state is entered.
 */
using UnityEngine;

public class DestroyAnimatorOnEnterState : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Object.Destroy(animator);
    }
}
