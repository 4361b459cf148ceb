/*
 * Layer kinds as Tiled writes them.
 */
namespace SYNONEX
{
	public enum LayerType
	{
		tilelayer,
		objectgroup,
	}
}
