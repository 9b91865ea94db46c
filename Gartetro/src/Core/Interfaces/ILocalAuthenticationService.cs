/*
 * Contract with one boolean query asking whether the device is secure.
 */
using Gartetro.Core;
namespace Gartetro.Core.Interfaces
{
    public interface ILocalAuthenticationService
    {
        bool IsDeviceSecure();
    }
}
