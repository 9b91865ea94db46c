/*
 * Shows a long-duration toast pinned to the bottom centre of the screen. On Android 10 and earlier
 * it also restyles the default view with a dark tint, white text and a minimum width close to the
 * display width.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Gartetro.Core.Interfaces;
using System;
using Xamarin.Essentials;
using ApplicationBase = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(Gartetro.Droid.DependencyServices.ToastDependencyService))]


namespace Gartetro.Droid.DependencyServices
{

    public class ToastDependencyService : IToastMessage
    {
        public void Show(string message)
        {
            var backgroundColor = Android.Graphics.Color.Black;

            // The color matrix computes each of red, green and blue as 0.3 times the source alpha
            // plus the black channel value 0, and keeps alpha, which tints the default background
            // dark.
            var colorFilter = new ColorMatrixColorFilter(new float[]{
                                    0,0,0,00.3f,backgroundColor.R,
                                    0,0,0,00.3f, backgroundColor.G,
                                    0,0,0,00.3f, backgroundColor.B,
                                    0,0,0,1,  0
                            });

            var displayWidth = DeviceDisplay.MainDisplayInfo.Width;
            // The cast to int happens before the multiply, so a 1080-pixel display gives 1080 /
            // 100 = 10.8, truncated to 10, then 980.
            var width = (int)(Math.Round(displayWidth) / 100) * 98;

            var toast = Toast.MakeText(ApplicationBase.Context, message, ToastLength.Long);

            toast.SetGravity(GravityFlags.Bottom | GravityFlags.CenterHorizontal, 0, 0);

            var view = toast.View;
            if (Android.OS.Build.VERSION.SdkInt <= Android.OS.BuildVersionCodes.Q)
            {
                view.Background.SetColorFilter(colorFilter);
                view.SetMinimumWidth(width);
                view.FindViewById<TextView>(Android.Resource.Id.Message).SetTextColor(Android.Graphics.Color.White);
            }

            toast.Show();
        }
    }
}
