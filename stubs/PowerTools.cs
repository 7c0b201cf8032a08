// Stand-in for PowerTools, the game's sprite-animation library (and Unity's AnimationClip that it
// plays). No frames are drawn: the animator remembers which clip it plays and how fast.
using UnityEngine;

namespace PowerTools
{
    public class SpriteAnim : MonoBehaviour
    {
        public AnimationClip Clip { get; private set; }
        public float Speed { get; set; } = 1f;
        public void Play(AnimationClip anim = null, float speed = 1f) { Clip = anim; Speed = speed; }
    }
}

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
