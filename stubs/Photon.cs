// Stand-in for the Photon networking library: only its MonoBehaviour base class, which the project derives from.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}
