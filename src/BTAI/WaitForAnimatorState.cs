/*
 * Returns Continue until the animator's current state on the given layer matches the named state,
 * then Success while it stays there. The hash is checked against both full path and short name, so
 * either form matches; a missing state is only logged.
 */
using UnityEngine;

namespace BTAI {
  public class WaitForAnimatorState : BTNode
  {

    Animator animator;
    string stateName;
    int id, layer;

    public WaitForAnimatorState (Animator animator, string name, int layer = 0)
    {
      this.id = Animator.StringToHash(name);
      if(!animator.HasState(layer, id))
      {
        Debug.LogError("The animator does not have state: " + name);
      }

      this.animator = animator;
      this.layer = layer;
      this.stateName = name;
    }


    public override BTState Tick ()
    {
      var animationState = animator.GetCurrentAnimatorStateInfo(layer);

      if(animationState.fullPathHash == this.id || animationState.shortNameHash == this.id)
        return BTState.Success;

      return BTState.Continue;
    }

    public override string ToString ()
    {
      return "Wait For State : " + stateName;
    }

  }

}
