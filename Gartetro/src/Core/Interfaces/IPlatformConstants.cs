/*
 * Contract that gives two platform-specific constant strings as read-only properties.
 */
namespace Gartetro.Core.Interfaces {
    /// <summary>
    /// Platform-specific constants.
    /// </summary>
    public interface IPlatformConstants {
        string AppCenterSecret { get; }

        string DomainPrefix { get; }
    }
}
