/*
 * Keys camera lookup, anchors and target field of view in CamerasModule.
 */
namespace PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations
{
    public enum CameraKind
    {
        Main,
        Second,
        My,
        Watcher,
        Rig,
        BlackWhite,
        Map,
    }
}
