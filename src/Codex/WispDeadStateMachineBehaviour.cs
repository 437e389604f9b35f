using UnityEngine;

namespace Codex
{
	/// <summary>
	/// All particle systems under the animator are stopped when the dead state begins. The other
	/// overrides only pass through to the base class.
	/// </summary>
	public class WispDeadStateMachineBehaviour : StateMachineBehaviour
    { 
		// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
            // GetComponentsInChildren returns only active objects by default, so particles on
            // inactive children keep their state.
            var particles = animator.gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                particle.Stop();
            }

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
