// Stand-in for PowerTools, the game's sprite-animation library.
using UnityEngine;

namespace PowerTools
{
    public class SpriteAnim : MonoBehaviour { }
}
