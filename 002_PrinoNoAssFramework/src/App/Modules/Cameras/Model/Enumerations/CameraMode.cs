/*
 * Camera modes; FirstPerson and ThirdPerson both count as person mode.
 */
namespace PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations
{
    public enum CameraMode
    {
        FirstPerson,
        ThirdPerson,
        Selfie,
        Eye,
        Drone,
    }
}
