/*
 * Sets or resets an animator trigger, chosen at construction, and succeeds immediately; the name
 * is hashed once in the constructor so each tick passes the integer id.
 */
using UnityEngine;

namespace BTAI {
  public class Trigger : BTNode
  {

    Animator animator;
    int id;
    string triggerName;
    bool set = true;

    public Trigger (Animator animator, string name, bool set = true)
    {
      this.id = Animator.StringToHash(name);
      this.animator = animator;
      this.triggerName = name;
      this.set = set;
    }


    public override BTState Tick ()
    {
      if(set)
        this.animator.SetTrigger(id);
      else
        this.animator.ResetTrigger(id);

      return BTState.Success;
    }

    public override string ToString ()
    {
      return "Trigger : " + triggerName;
    }

  }

}
