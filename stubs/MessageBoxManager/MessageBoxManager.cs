// Stand-in for the MessageBoxManager library (not served by any registry here), which hooks the
// system message box to give its buttons the texts set here. It keeps the texts; a plain
// stand-in for the window hook.
namespace System.Windows.Forms
{
    public static class MessageBoxManager
    {
        public static string OK = "OK";
        public static string Cancel = "Cancel";
        public static string Yes = "Yes";
        public static string No = "No";

        public static void Register()
        {
        }

        public static void Unregister()
        {
        }
    }
}
