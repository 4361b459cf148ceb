/*
 * Map orientation as Tiled writes it.
 */
namespace SYNONEX
{
	public enum Orientation
	{
		orthogonal,
	}
}
