/*
 * Steps through children one per tick, moving on after any non-Continue result, and returns
 * Success after the last.
 */
namespace BTAI {

  public abstract class Block : Branch
  {
    protected Block () {}
    
    public override BTState Tick ()
    {
      var state = children[activeChild].Tick();
      switch(state)
      {
      case BTState.Continue:
        return BTState.Continue;
      }

      ++activeChild;
      if(activeChild == children.Count)
      {
        activeChild = 0;
        return BTState.Success;
      }

      return BTState.Continue;
    }
  }

}
