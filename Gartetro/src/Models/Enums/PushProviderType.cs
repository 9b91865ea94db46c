namespace Gartetro.Models.Enums
{
    //indices need to conform to server output
    // ReSharper disable InconsistentNaming
    public enum PushProviderType
    {
        /// <summary>
        /// Numbers must match what the server sends, so they must not be renumbered.
        /// </summary>
        firebase = 1,
        apns = 2,
        pushy = 3
    }
    // ReSharper restore InconsistentNaming
}
