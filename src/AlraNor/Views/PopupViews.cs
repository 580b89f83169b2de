using Localization;

namespace AlraNor.Views
{
    /// <summary>
    /// The names the popup views are registered under (AppBootstrapper), for the XAML that opens
    /// them.
    /// </summary>
    public static class PopupViews
    {
        public static string Settings => StringTable.GetString(8790);

        public static string Registration => StringTable.GetString(8828);

        public static string Notification => StringTable.GetString(8874);

        public static string Update => StringTable.GetString(8920);

        public static string DBSelection => StringTable.GetString(8954);
    }
}
