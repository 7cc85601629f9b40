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

    public sealed class Texture2D : Object
    {
        [SerializeField] int m_Width, m_Height;
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        Texture2D() { }
        public int width => m_Width;
        public int height => m_Height;
    }
    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
    }
    public sealed class AudioClip : Object { public float length => 0f; }
}
