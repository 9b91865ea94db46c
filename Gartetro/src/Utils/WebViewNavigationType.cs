/*
 * Two web view navigation choices, Stay or External, numbered from one.
 */
namespace Gartetro.Utils
{
    public enum WebViewNavigationType
    {
        Stay = 1,
        External = 2
    }
}
