/*
 * Wraps either a plain delegate, run once per tick and reported as Success, or a coroutine factory
 * whose enumerator is stepped one yield per tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BTAI {

  public class Action : BTNode
  {

    System.Action fn;
    
    Func<IEnumerator<BTState>> coroutineFactory;
    IEnumerator<BTState> coroutine;

    public Action (System.Action fn) { this.fn = fn; }
    public Action (Func<IEnumerator<BTState>> coroutineFactory) { this.coroutineFactory = coroutineFactory; }

    public override BTState Tick ()
    {
      if(fn != null)
      {
        fn();
        return BTState.Success;
      }

      if(coroutine == null)
        coroutine = coroutineFactory();

      // An exhausted coroutine counts as Success and is dropped, so the next Tick builds a new one
      // from the factory.
      if(!coroutine.MoveNext())
      {
        coroutine = null;
        return BTState.Success;
      }

      var state = coroutine.Current;
      if(state == BTState.Continue)
        return BTState.Continue;

      coroutine = null;

      return state;
    }

    public override string ToString ()
    {
      return "Action : " + (fn != null ? fn.Method : coroutineFactory.Method);
    }

  }

}
