namespace BTAI {

  /// <summary>
  /// Ticks its children in order within one tick while they succeed. Continue pauses it on that
  /// child; Failure or Abort rewinds it and is returned; Success once all have succeeded.
  /// </summary>
  public class Sequence : Branch
  {
    public override BTState Tick ()
    {
      while(activeChild < children.Count)
      {
        var state = children[activeChild].Tick();
        if(state == BTState.Continue)
          return state;
        if(state != BTState.Success)
        {
          activeChild = 0;
          return state;
        }
        ++activeChild;
      }
      activeChild = 0;
      return BTState.Success;
    }
  }

}
