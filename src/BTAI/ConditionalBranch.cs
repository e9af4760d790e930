/*
 * Evaluates its condition once, then keeps ticking its children as a block without re-checking
 * until they finish; a false condition returns Failure.
 */
using System;

namespace BTAI {

  public class ConditionalBranch : Block
  {

    public Func<bool> fn;
    bool tested;

    public ConditionalBranch (Func<bool> fn) { this.fn = fn; }

    public override BTState Tick ()
    {
      if(!tested)
        tested = fn();

      if(tested)
      {
        var state = base.Tick();

        if(state == BTState.Continue)
          return BTState.Continue;

        tested = false;
        return state;
      }

      return BTState.Failure;
    }

    public override string ToString ()
    {
      return "ConditionalBranch : " + fn.Method;
    }

  }

}
