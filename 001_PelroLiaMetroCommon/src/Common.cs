using System;

namespace PelroLia.MetroCommon
{
    public class Common
    {
        // ShowMessageDialog and ShowOptionDialog stand for the phone's native dialog, which is not here:
        // the dialog is written to the console and answered at once with its first button.
        public static void ShowMessageDialog(string title, string content, string command1Text, Action callback)
        {
            Console.WriteLine("Dialog: " + title + " | " + content + " [" + command1Text + "] -> " + command1Text);
            if (callback != null)
                callback();
        }

        public static void ShowOptionDialog(string title, string content, string command1Text, string command2Text, Action<bool> callback)
        {
            Console.WriteLine("Dialog: " + title + " | " + content + " [" + command1Text + "] [" + command2Text + "] -> " + command1Text);
            if (callback != null)
                callback(true);
        }

        public static void SetNotification(string title, string message, DateTime fireDate, string id)
        {
        }

        public static void ClearAllNotification()
        {
        }
    }
}
