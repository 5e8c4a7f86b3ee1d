// Plain stand-in for the phone's native dialog: a select dialog answers at once with `nextAnswer`, the
// choice the host or a test gives it.
using System;

public class DialogManager
{
    public static bool nextAnswer;

    public static DialogManager Instance { get; } = new DialogManager();

    public void SetLabel(string decide, string cancel, string close) { }

    public void ShowSelectDialog(string message, Action<bool> onSelect)
    {
        onSelect(nextAnswer);
    }
}
