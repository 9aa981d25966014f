// Stand-in for Unity's engine: art and sound assets (blank placeholders that keep what is set on them).
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public class Texture2D : Texture
    {
        readonly int m_width, m_height;
        public Texture2D() { }
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        public override int width { get { return m_width; } }
        public override int height { get { return m_height; } }
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; } = new Rect(0f, 0f, 100f, 100f);
        public Texture2D texture { get; internal set; }
        public Vector2 pivot { get; internal set; } = new Vector2(50f, 50f);
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        // A plain fixed-pitch measure: every character advances half the font size.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            info = new CharacterInfo { index = ch, size = size, style = style, advance = (size + 1) / 2 };
            return true;
        }
    }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class AudioClip : Object
    {
        public float length { get { return 0f; } }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
    }
}
