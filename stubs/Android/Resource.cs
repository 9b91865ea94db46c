// Stand-in for Mono.Android's Android.Resource: the ids of the platform's own resources.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            /// <summary>android.R.id.message: the text view of a toast or dialog.</summary>
            public const int Message = 16908299;
        }
    }
}
