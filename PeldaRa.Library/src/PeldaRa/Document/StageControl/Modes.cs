/*
 * Lists the stage scan patterns: single-axis line scans, two- and three-axis mappings, and point
 * mapping.
 */
namespace PeldaRa.Document.StageControl
{
	public enum Modes
	{
		LineScanX,
		LineScanY,
		LineScanZ,
		MappingXY,
		MappingXZ,
		MappingXYZ,
		PointMapping
	}
}
