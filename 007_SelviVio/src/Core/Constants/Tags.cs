/*
 * Unity tag names for cameras and the world; each must match a tag defined in the project.
 */
namespace SelviVio.Core.Constants
{
	public static class Tags
	{
		public const string CameraMain = "MainCamera";
		public const string CameraMap = "CameraMap";
		public const string CameraRecordUi = "CameraRecordUi";
		public const string World = "World";
	}
}
