using System;

namespace BTAI {

  public class Condition : BTNode
  {
    Func<bool> fn;

    public Condition (Func<bool> fn) { this.fn = fn; }

    public override BTState Tick ()
    {
      return fn() ? BTState.Success : BTState.Failure;
    }
  }

}
