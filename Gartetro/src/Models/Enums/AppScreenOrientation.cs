/*
 * Screen orientation choices numbered from one, so the default value zero matches none of them.
 */
namespace Gartetro.Models.Enums {
	public enum AppScreenOrientation {
		Undefined = 1,
		All = 2,
		Portrait = 3,
		Landscape = 4
	}
}
