/*
 * Three cluster layouts numbered 0 to 2: two spreads first, then Radial.
 */
namespace JaltaTor
{
	public enum EClusterType
	{
		SpreadInDirection,
		SpreadWorldTop,
		Radial
	}
}
