/*
 * Two styles for a launch indicator, light or dark.
 */
namespace Gartetro
{
    public enum LaunchIndicatorStyle
    {
        Light,
        Dark
    }
}
