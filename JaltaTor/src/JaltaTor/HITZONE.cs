/*
 * Hit zones with MISSED at 0, so a default value reads as MISSED.
 */
namespace JaltaTor
{
	public enum HITZONE
	{
		MISSED,
		HEAD,
		BODY
	}
}
