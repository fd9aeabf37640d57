/*
 * Destroys the Animator's entire GameObject as soon as the state is entered.
 */
using UnityEngine;

public class DestroyOnEnterState : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject.Destroy(animator.gameObject);
    }
}
