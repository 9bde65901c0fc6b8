/*
 * Geometry zone shapes with fixed values: Sphere is 0 and Box is 1.
 */
namespace SelviVio.Libs.GeometryLib.Model.Enumerations
{
	public enum ZoneShape
	{
		Sphere = 0,
		Box = 1
	}
}
