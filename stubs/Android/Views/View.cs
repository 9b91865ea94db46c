// Stand-in for android.view.View and ViewGroup: the native view tree that the renderers build.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Context Context { get; }

        public ViewGroup Parent { get; internal set; }
    }

    public partial class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        public virtual void AddView(View child)
        {
            // A child that already has a parent is moved here, whereas Android's AddView throws
            // IllegalStateException until the old parent removes it.
            child.Parent?.RemoveView(child);
            _children.Add(child);
            child.Parent = this;
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
        }
    }
}

namespace Android.Util
{
    /// <summary>Stand-in for android.util.AttributeSet: XML attributes of an inflated view.</summary>
    public interface IAttributeSet
    {
    }
}
