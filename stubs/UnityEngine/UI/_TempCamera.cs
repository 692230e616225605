// TEMPORARY stand-in for UnityEngine.Camera so the UI stand-ins compile before the rendering
// stand-in (issue 5) lands; delete this file at merge.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
    }
}
