using System.Collections.Generic;

namespace BTAI {

  public abstract class Branch : BTNode
  {
    protected List<BTNode> children = new List<BTNode>();
    protected int activeChild;

    protected Branch () {}

    public Branch OpenBranch (params BTNode[] children)
    {
      this.children.AddRange(children);
      return this;
    }

    public virtual void ResetChildren ()
    {
      activeChild = 0;
      foreach(var child in children)
        (child as Branch)?.ResetChildren();
    }
  }

}
