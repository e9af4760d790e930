namespace BTAI {

  /// <summary>
  /// Ticks its children in order within one tick until one does not fail. Success or Abort
  /// rewinds it and is returned; Failure once all have failed.
  /// </summary>
  public class Selector : Branch
  {
    public override BTState Tick ()
    {
      while(activeChild < children.Count)
      {
        var state = children[activeChild].Tick();
        if(state == BTState.Continue)
          return state;
        if(state != BTState.Failure)
        {
          activeChild = 0;
          return state;
        }
        ++activeChild;
      }
      activeChild = 0;
      return BTState.Failure;
    }
  }

}
