/*
 * Contract that takes a view's new width and height when its size changes.
 */
namespace Gartetro.Core.Interfaces {
    public interface IDeviceOrientationService {
        void ViewSizeChange(double width, double height);
    }
}
