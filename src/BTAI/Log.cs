/*
 * Writes its message to the Unity console and succeeds on every tick.
 */
using UnityEngine;

namespace BTAI {

  public class Log : BTNode
  {

    string msg;

    public Log (string msg) { this.msg = msg; }

    public override BTState Tick ()
    {
      Debug.Log(msg);
      return BTState.Success;
    }

  }
}
