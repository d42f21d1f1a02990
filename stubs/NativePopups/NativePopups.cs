// Stand-ins for the native pop-up plugins (MNP preloader, MobileNativeMessage, AndroidMessage): the
// phone's dialogs are not drawn; what they would show is recorded for the host, and the host closes a
// message as the player would (Close), which raises OnComplete.
using System;
using System.Collections.Generic;

public static class MNP
{
    /// <summary>Stand-in only: the preloader's title while it is shown, else null.</summary>
    public static string preloaderTitle;
    public static void ShowPreloader(string title, string message) => preloaderTitle = title;
    public static void HidePreloader() => preloaderTitle = null;
}

public class MobileNativeMessage
{
    /// <summary>Stand-in only: every message shown, oldest first.</summary>
    public static readonly List<MobileNativeMessage> shown = new List<MobileNativeMessage>();
    public readonly string title, message, okButton;
    public event Action OnComplete;

    public MobileNativeMessage(string title, string message, string okButton)
    {
        this.title = title; this.message = message; this.okButton = okButton;
        shown.Add(this);
    }

    /// <summary>Stand-in only: the player closes the message.</summary>
    public void Close() => OnComplete?.Invoke();
}

public static class AndroidMessage
{
    /// <summary>Stand-in only: every dialog shown as (title, message, button), oldest first.</summary>
    public static readonly List<(string title, string message, string button)> shown = new List<(string, string, string)>();
    public static void showDialog(string title, string message, string button) => shown.Add((title, message, button));
}
