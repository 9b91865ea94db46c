/*
 * Event data that carries the native Android view given with a fullscreen request, which the
 * renderer converts and passes on.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Java.Interop;
using System;

namespace GarbeVia.Droid
{
    public class EnterFullScreenRequestedEventArgs : EventArgs
    {
        public View View { get; }

        public EnterFullScreenRequestedEventArgs(View view)
        {
            this.View = view;
        }
    }
}
