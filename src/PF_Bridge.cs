using System;
using PlayFab;
using UnityEngine.Events;

/// <summary>
/// Announces each PlayFab answer to the scripts listening, once the PF_ classes have stored what it brought.
/// </summary>
public static class PF_Bridge
{
    public static event UnityAction<string, PlayFabAPIMethods, MessageDisplayStyle> OnPlayfabCallbackSuccess;
    public static event UnityAction<string, PlayFabAPIMethods, MessageDisplayStyle> OnPlayFabCallbackError;

    public static void RaiseCallbackSuccess(string details, PlayFabAPIMethods method, MessageDisplayStyle style = MessageDisplayStyle.none)
    {
        if (OnPlayfabCallbackSuccess != null) OnPlayfabCallbackSuccess(details, method, style);
    }

    public static void RaiseCallbackError(string details, PlayFabAPIMethods method, MessageDisplayStyle style)
    {
        if (OnPlayFabCallbackError != null) OnPlayFabCallbackError(details, method, style);
    }

    /// <summary>Raises the loading prompt for a request about to be sent, so the dialog canvas watches it until its answer is reported as method.</summary>
    public static void Watch(PlayFabAPIMethods method)
    {
        Singleton<DialogCanvasController>.Instance.RequestLoadingPrompt(method);
    }

    /// <summary>An error callback for a PlayFab request that reports its failure as method.</summary>
    public static Action<PlayFabError> Error(PlayFabAPIMethods method, MessageDisplayStyle style = MessageDisplayStyle.error)
    {
        return error => RaiseCallbackError(error.GenerateErrorReport(), method, style);
    }
}
