/*
 * Enum of Windows releases that ClientUserConfig takes to choose its settings file location.
 */
namespace NAVApplication
{
    public class WindowsOS
    {
        public enum WindowsVersion
        {
            WindowsXP,
            WindowsVista,
            Windows7
        }
    }
}
