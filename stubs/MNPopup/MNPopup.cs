// Stand-in for the native popup plug-in: Show prints the title, the message and the actions.
using System;
using System.Collections.Generic;

public class MNPopup
{
    private readonly string title;
    private readonly string message;
    private readonly List<string> actions = new List<string>();

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string title, Action action)
    {
        actions.Add(title);
    }

    public void Show()
    {
        Console.WriteLine("[popup] " + title + ": " + message + " [" + string.Join("] [", actions) + "]");
    }
}
