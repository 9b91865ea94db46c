/*
 * Methods grouped under Basic, User and Push prefixes. Some return app info and login state to the
 * caller; others pass login, logout, push toggling and badge counts on to UserHandler and
 * NotificationUtility.
 */
using Gartetro.Core.Extensions;
using Gartetro.Models;
using Gartetro.Utils;
using Gartetro.Handler;
using Gartetro.Models.JavascriptModels.Biometric;

namespace Gartetro.Core
{
    public class SharedJavascriptInterface
    {
        public readonly string CallbackName = "NativeBridgeCallback";

        public SharedJavascriptInterface()
        {
        }

        #region Basic

        public Core.Interfaces.IAppInfo Basic_GetAppInfo()
        {
            return AppUtility.AppInfo;
        }

        public void User_IsLoggedIn(bool allowPush)
        {
            UserHandler.Login(allowPush, null);
		}

        public void User_IsLoggedOut() {
            UserHandler.LogOut();
		}

        /// <summary>
        /// Only reads the handler's state; nothing is changed by the call.
        /// </summary>
        public bool User_LoginStatus() {
	        return UserHandler.IsLoggedIn;
        }

        #endregion

        #region Push
        
        public void Push_TogglePush(bool enabled)
        {
            UserHandler.TogglePush(enabled);

            // Turning push off also resets the badge to zero through Push_SetBadge.
            if (!enabled)
                Push_SetBadge(0);
        }

        // ReSharper disable once InconsistentNaming
        public void Push_SetBadge(int badge)
        {
            NotificationUtility.SetBadge(badge);
        }

        #endregion
    }
}
