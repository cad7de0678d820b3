// Stand-in for UnityStandardAssets.ImageEffects: components that a camera switches on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour { }
    public class Antialiasing : MonoBehaviour { }
}
