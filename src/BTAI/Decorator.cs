/*
 * Decorator holds one child, set through the chainable Do before the first Tick; Inverter swaps
 * the child's Success and Failure and passes every other state unchanged.
 */
namespace BTAI {

  public abstract class Decorator : BTNode
  {

    protected BTNode child;

    protected Decorator () { }

    public Decorator Do (BTNode child)
    {
      this.child = child;
      return this;
    }

  }

  public class Inverter : Decorator
  {

    public Inverter () { }

    public override BTState Tick ()
    {
      var state = child.Tick();

      switch(state)
      {
      case BTState.Success:
        return BTState.Failure;
      case BTState.Failure:
        return BTState.Success;
      default:
        return state;
      }
    }
    
  }

}
