using UnityEngine;

namespace Codex
{
	/// <summary>
	/// Every override only calls the base class, so this state adds no behaviour of its own.
	/// </summary>
	public class WispHitStateMachineBehaviour : StateMachineBehaviour
	{ 
        // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
            base.OnStateEnter(animator, stateInfo, layerIndex);
		}
		// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{

            base.OnStateUpdate(animator, stateInfo, layerIndex);
		}
		// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
		override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{

            base.OnStateExit(animator, stateInfo, layerIndex);
		}
		// OnStateMove is called right after Animator.OnAnimatorMove(). Code that processes and affects root motion should be implemented here
		override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{

            base.OnStateMove(animator, stateInfo, layerIndex);
		}
		// OnStateIK is called right after Animator.OnAnimatorIK(). Code that sets up animation IK (inverse kinematics) should be implemented here.
		override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{

            base.OnStateIK(animator, stateInfo, layerIndex);
		}
		// OnStateMachineEnter is called when entering a statemachine via its Entry Node
		override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
		{

            base.OnStateMachineEnter(animator, stateMachinePathHash);
		}
		// OnStateMachineExit is called when exiting a statemachine via its Exit Node
		override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
		{

            base.OnStateMachineExit(animator, stateMachinePathHash);
		}
	}
}
