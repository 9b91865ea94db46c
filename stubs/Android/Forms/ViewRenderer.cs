// Stand-in for Xamarin.Forms.Platform.Android's renderer base (ViewRenderer<TView, TNativeView>,
// IVisualElementRenderer, ElementChangedEventArgs) and the attributes that register renderers:
// a renderer is an Android ViewGroup holding its native control, fed with its element's changes.
using System;
using System.ComponentModel;
using Android.Content;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : AViewGroup, IVisualElementRenderer
        where TView : View
        where TNativeView : AView
    {
        private bool _disposed;

        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        AView IVisualElementRenderer.View => this;

        public event EventHandler<ElementChangedEventArgs<TView>> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            // A wrong element type throws InvalidCastException from this cast, whereas
            // Xamarin.Forms' renderer throws ArgumentException.
            var newElement = (TView)element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = newElement;
            if (newElement != null)
                newElement.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, newElement));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            ElementChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Empty here, whereas in Xamarin.Forms the base handler updates the native view for
        /// properties such as IsEnabled and raises ElementPropertyChanged.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected virtual TNativeView CreateNativeControl()
        {
            return default(TNativeView);
        }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
                if (Element != null)
                    Element.PropertyChanged -= OnElementPropertyChanged;
                if (Control != null)
                {
                    RemoveView(Control);
                    Control.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportImageSourceHandlerAttribute : HandlerAttribute
    {
        public ExportImageSourceHandlerAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
