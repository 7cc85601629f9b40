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
        [SerializeField] Material m_Material;
        Material m_instance;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        // The renderer's own copy of its material, made on first use.
        public Material material
        {
            get { if (m_instance == null) { m_instance = new Material(m_Material); StandIn.World.s_others.Add(m_instance); } return m_instance; }
            set { m_Material = value; m_instance = value; }
        }
    }
    public class MeshRenderer : Renderer { }

    // Pixels are not kept: reading the screen and applying change nothing.
    public sealed class Texture2D : Texture
    {
        [SerializeField] int m_Width, m_Height;
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        Texture2D() { }
        public int width => m_Width;
        public int height => m_Height;
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }
    public sealed class Sprite : Object
    {
        [SerializeField] Rect m_Rect;
        public Rect rect => m_Rect;
    }
    public sealed class AudioClip : Object { }
}
