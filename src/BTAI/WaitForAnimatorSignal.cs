/*
 * Waits until isSet is raised, then succeeds once and clears it, so one signal completes one wait;
 * it registers with SendSignal only when the animator has that state, else only logs an error.
 */
using UnityEngine;

namespace BTAI {
  public class WaitForAnimatorSignal : BTNode
  {

    internal bool isSet;
    string name;
    int id;

    public WaitForAnimatorSignal (Animator animator, string name, string state, int layer = 0)
    {
      this.name = name;
      this.id = Animator.StringToHash(name);

      if(!animator.HasState(layer, id))
      {
        Debug.LogError("The animator does not have state: " + name);
      }
      else
      {
        SendSignal.Register(animator, name, this);
      }
    }


    public override BTState Tick ()
    {
      if(!isSet)
        return BTState.Continue;

      isSet = false;
      
      return BTState.Success;
    }

    public override string ToString ()
    {
      return "Wait For Animator Signal : " + name;
    }

  }

}
