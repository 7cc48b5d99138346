using System;

namespace PelroLia.MetroCommon
{
    public class Common
    {
        public static void ShowMessageDialog(string title, string content, string command1Text, Action callback)
        {
        }

        public static void ShowOptionDialog(string title, string content, string command1Text, string command2Text, Action<bool> callback)
        {
        }

        public static void SetNotification(string title, string message, DateTime fireDate, string id)
        {
        }

        public static void ClearAllNotification()
        {
        }
    }
}
