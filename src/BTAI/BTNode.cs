/*
 * Base node type: each Tick advances one step and returns a state.
 */
namespace BTAI {

  public abstract class BTNode
  {

    protected BTNode () {}

    public abstract BTState Tick ();

  }

}
