// Stand-in for the Unity engine: Material, a shader and its property values (kept, never drawn).
namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");
        private static readonly int s_Color = Shader.PropertyToID("_Color");
        internal readonly ShaderProperties Properties = new ShaderProperties();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source != null)
            {
                shader = source.shader;
                name = source.name;
                renderQueue = source.renderQueue;
                Properties.CopyFrom(source.Properties);
            }
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        /// <summary>
        /// passCount is fixed at 1, and SetPass only answers true for pass 0 and activates nothing;
        /// in Unity both follow the shader's passes.
        /// </summary>
        public int passCount => 1;

        public Color color
        {
            get { return HasProperty(s_Color) ? GetColor(s_Color) : Color.white; }
            set { SetColor(s_Color, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(s_MainTex); }
            set { SetTexture(s_MainTex, value); }
        }

        public bool SetPass(int pass) => pass >= 0 && pass < passCount;

        public bool HasProperty(int nameID) => Properties.Has(nameID);

        public void SetFloat(string name, float value) => Properties.Set(Shader.PropertyToID(name), value);
        public float GetFloat(string name) => Properties.Get<float>(Shader.PropertyToID(name));
        public void SetColor(string name, Color value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Properties.Set(nameID, value);
        public Color GetColor(int nameID) => Properties.Get<Color>(nameID);
        public void SetVector(string name, Vector4 value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetMatrix(string name, Matrix4x4 value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetTexture(string name, Texture value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Properties.Set(nameID, value);
        public Texture GetTexture(int nameID) => Properties.Get<Texture>(nameID);
    }
}
