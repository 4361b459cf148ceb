/*
 * Things whose destruction counts toward a quest; only their names are used.
 */
namespace Zentabex
{
	public enum TargetType
	{
		box,
		rock,
		tree,
	}
}
