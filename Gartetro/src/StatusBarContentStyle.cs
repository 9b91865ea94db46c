/*
 * Two styles for status bar content, light or dark.
 */
namespace Gartetro
{
    public enum StatusBarContentStyle
    {
        Light,
        Dark
    }
}
