/*
 * Shot results numbered 0 to 8, with None as the zero default.
 */
namespace JaltaTor
{
	public enum ShotType
	{
		None,
		Miss,
		CloseMiss,
		WeakShot,
		GoodShot,
		ExceptionalShot,
		SuportPower,
		DamagePower,
		Fatality
	}
}
