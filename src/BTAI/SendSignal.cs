using System.Collections.Generic;
using UnityEngine;

namespace BTAI {

  /// <summary>
  /// Signals from an animator to the WaitForAnimatorSignal nodes registered for it under a name.
  /// </summary>
  public static class SendSignal
  {
    static Dictionary<Animator, Dictionary<string, List<WaitForAnimatorSignal>>> nodes = new Dictionary<Animator, Dictionary<string, List<WaitForAnimatorSignal>>>();

    public static void Register (Animator animator, string name, WaitForAnimatorSignal node)
    {
      if(!nodes.TryGetValue(animator, out var byName))
        nodes[animator] = byName = new Dictionary<string, List<WaitForAnimatorSignal>>();
      if(!byName.TryGetValue(name, out var list))
        byName[name] = list = new List<WaitForAnimatorSignal>();
      list.Add(node);
    }

    public static void Send (Animator animator, string name)
    {
      if(nodes.TryGetValue(animator, out var byName) && byName.TryGetValue(name, out var list))
        foreach(var node in list)
          node.isSet = true;
    }
  }

}
