/*
 * An absolute layout with a public, settable delegate that returns an untyped object when called.
 */
using System;
using Xamarin.Forms;

namespace GarbeVia
{
    public class VideoLayout : AbsoluteLayout
    {
        public Func<object> GetNativeControl;
    }
}
