/*
 * Returns Continue until the given seconds of scaled game time pass since its first tick, then
 * Success; future of -1 means no wait is running.
 */
using UnityEngine;

namespace BTAI {

  public class Wait : BTNode
  {

    public float seconds;
    float future = -1;
    
    public Wait (float seconds)
    {
      this.seconds = seconds;
    }

    public override BTState Tick ()
    {
      if(future < 0)
        future = Time.time + seconds;

      if(Time.time >= future)
      {
        future = -1;
        return BTState.Success;
      }

      return BTState.Continue;
    }

    public override string ToString ()
    {
      return "Wait : " + (future-Time.time) + " / " + seconds;
    }

  }

}
