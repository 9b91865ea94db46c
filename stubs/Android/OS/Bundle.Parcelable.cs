// Stand-in for android.os.Bundle's parcelable getters.
using System.Linq;

namespace Android.OS
{
    public partial class Bundle
    {
        /// <summary>An array of parcelables put under the key (such as intents), or null.</summary>
        public IParcelable[] GetParcelableArray(string key) => (Get(key) as object[])?.OfType<IParcelable>().ToArray();
    }
}
