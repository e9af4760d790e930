namespace BTAI {

  public enum BTState { Failure, Success, Continue, Abort }

}
