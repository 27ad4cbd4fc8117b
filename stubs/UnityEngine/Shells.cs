// Engine stand-in (Unity): empty shells of the types that only UniRx's triggers and coroutine
// helpers name; nothing in the game uses them.
namespace UnityEngine
{
    public class Collision { }
    public class Collision2D { }
    public class Collider : Component { }
    public class Collider2D : Behaviour { }
    public class Animator : Behaviour { }
    public struct AnimatorStateInfo { }
    public class Joint2D : Behaviour { }
    public class AnimationCurve { }
    /// <summary>
    /// Derives straight from Object in this stub, unlike Unity, where it derives from
    /// ScriptableObject.
    /// </summary>
    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
    public class WWW { }
    public class AsyncOperation : YieldInstruction { }
}
