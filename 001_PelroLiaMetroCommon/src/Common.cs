using System;

namespace PelroLia.MetroCommon
{
    public class Common
    {
        // ShowMessageDialog and ShowOptionDialog stand for the phone's native dialog, which is not here: the dialog is
        // written to the console. A message is answered at once with its OK; a question waits for PressOptionButton.
        static Action<bool> s_question;

        public static void ShowMessageDialog(string title, string content, string command1Text, Action callback)
        {
            Console.WriteLine("Dialog: " + title + " | " + content + " [" + command1Text + "] -> " + command1Text);
            if (callback != null)
                callback();
        }

        public static void ShowOptionDialog(string title, string content, string command1Text, string command2Text, Action<bool> callback)
        {
            Console.WriteLine("Dialog: " + title + " | " + content + " [" + command1Text + "] [" + command2Text + "]");
            // A newer question replaces any unanswered one, whose callback is then never called.
            s_question = callback;
        }

        // Harness (not the plug-in's): the user presses a button of the question on screen, true for its first.
        public static void PressOptionButton(bool first)
        {
            Action<bool> callback = s_question;
            // Cleared before the call, so a callback that opens another question keeps its new
            // handler, and a second press finds nothing to answer.
            s_question = null;
            if (callback != null)
                callback(first);
        }

        public static void SetNotification(string title, string message, DateTime fireDate, string id)
        {
        }

        public static void ClearAllNotification()
        {
        }
    }
}
