// Stand-in for android.os.Parcelable: an object that can travel in a Bundle or Intent.
namespace Android.OS
{
    public interface IParcelable
    {
    }
}
