using System;

namespace BTAI {

  public static class BT
  {
    public static Root Root () { return new Root(); }
    public static Sequence Sequence () { return new Sequence(); }
    public static Selector Selector () { return new Selector(); }
    public static ConditionalBranch If (Func<bool> fn) { return new ConditionalBranch(fn); }
    public static While While (Func<bool> fn) { return new While(fn); }
    public static Condition Condition (Func<bool> fn) { return new Condition(fn); }
    public static Action Call (System.Action fn) { return new Action(fn); }
    public static Inverter Invert () { return new Inverter(); }
    public static Wait Wait (float seconds) { return new Wait(seconds); }
  }

}
