/*
 * How a water block joins its water neighbours, numbered 1 to 6 as WaterBlock.SetWaterType reads them.
 */
public enum FillType
{
	Filled = 1,
	DeadEnd,
	ThreeWay,
	Edge,
	OneWayEmpty,
	Empty,
}
