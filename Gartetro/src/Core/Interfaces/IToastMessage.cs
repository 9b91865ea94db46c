/*
 * Contract for showing a short text message to the user.
 */
namespace Gartetro.Core.Interfaces 
{
    public interface IToastMessage 
    {
        void Show (string message);
    }
}
