namespace BTAI {

  /// <summary>
  /// Cycles through its children forever, one per tick, as a Block does.
  /// </summary>
  public class Root : Block
  {
  }

}
