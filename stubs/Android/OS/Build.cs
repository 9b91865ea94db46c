// Stand-in for android.os.Build: the device's model and Android version, set by the host
// (Android.Host.Phone.SetSdk, Phone.Model, Phone.Manufacturer).
namespace Android.OS
{
    public static class Build
    {
        public static string Model => Android.Host.Phone.Model;

        public static string Manufacturer => Android.Host.Phone.Manufacturer;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Android.Host.Phone.SdkInt;

            public static string Release => Android.Host.Phone.Release;
        }
    }

    /// <summary>The Android API levels, with their real numbers.</summary>
    public enum BuildVersionCodes
    {
        Base = 1,
        Base11 = 2,
        Cupcake = 3,
        Donut = 4,
        Eclair = 5,
        Eclair01 = 6,
        EclairMr1 = 7,
        Froyo = 8,
        Gingerbread = 9,
        GingerbreadMr1 = 10,
        Honeycomb = 11,
        HoneycombMr1 = 12,
        HoneycombMr2 = 13,
        IceCreamSandwich = 14,
        IceCreamSandwichMr1 = 15,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        JellyBeanMr2 = 18,
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        VanillaIceCream = 35,
        CurDevelopment = 10000
    }
}
