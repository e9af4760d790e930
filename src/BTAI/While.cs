using System;

namespace BTAI {

  /// <summary>
  /// Runs its children Block-style and stays running while fn holds; once it fails, the children
  /// are rewound and it returns Failure.
  /// </summary>
  public class While : Block
  {
    Func<bool> fn;

    public While (Func<bool> fn) { this.fn = fn; }

    public override BTState Tick ()
    {
      if(!fn())
      {
        ResetChildren();
        return BTState.Failure;
      }
      base.Tick();
      return BTState.Continue;
    }
  }

}
