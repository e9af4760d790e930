/*
 * Returns Abort on every tick, doing nothing else.
 */
namespace BTAI {

  public class Terminate : BTNode
  {
    
    public Terminate () {}

    public override BTState Tick ()
    {
      return BTState.Abort;
    }

  }
}
