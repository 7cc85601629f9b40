// Stand-in for UnityEngine's plain components and art assets (Animation, Renderer, Sprite, Texture2D, AudioClip): they hold values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        public float time { get; set; }
        public float length { get; set; }
        public float speed { get; set; } = 1f;
    }
    // Plays nothing: a clip is at its end at once, so isPlaying stays false.
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        public bool isPlaying => false;
        public AnimationState this[string name] { get { if (!m_states.TryGetValue(name, out var s)) m_states[name] = s = new AnimationState(); return s; } }
        public bool Play() => true;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }
    public class MeshRenderer : Renderer { }

    public sealed class Texture2D : Object { }
    public sealed class Sprite : Object { }
    public sealed class AudioClip : Object { }
}
