/*
 * Renders the shared VideoLayout element as a native vertical LinearLayout. On each element change
 * the base renderer runs first. The layout is then created once and exposed to shared code through
 * the element's GetNativeControl delegate, or the existing control is reused.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using GarbeVia;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GarbeVia.VideoLayout), typeof(Gartetro.Droid.Renderers.VideoLayoutRenderer))]

namespace Gartetro.Droid.Renderers
{
    public class VideoLayoutRenderer : ViewRenderer<VideoLayout, LinearLayout>
    {
        public VideoLayoutRenderer(Context context) : base(context)
        {

        }

        private LinearLayout layout;

        /// <summary>
        /// Control is null only before a native view has been set. The delegate reads the layout
        /// field when called, so it returns whatever layout the field holds at that moment.
        /// </summary>
        private void InitView()
        {
            if (Control == null)
            {
                layout = CreateNativeControl();
                Element.GetNativeControl = () => layout;
                SetNativeControl(layout);
            }
            else
            {
                layout = Control;
            }
        }

        protected override LinearLayout CreateNativeControl()
        {
            return new LinearLayout(Context)
            {
                Orientation = Orientation.Vertical
            };
        }

        protected override void OnElementChanged(ElementChangedEventArgs<VideoLayout> e)
        {
            base.OnElementChanged(e);
            InitView();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
