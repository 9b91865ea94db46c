/*
 * Outcomes of comparing two versions, numbered from one; a zero value names none of them.
 */
namespace Gartetro.Models.Enums {
	public enum AppVersionCompareState {
		Same = 1,
		Ahead = 2,
		Behind = 3
	}
}
