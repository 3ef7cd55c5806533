// Stand-in for the Unity engine: MaterialPropertyBlock, per-renderer shader property overrides (a key/value store).
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties Properties = new ShaderProperties();

        public bool isEmpty => Properties.IsEmpty;

        public void Clear() => Properties.Clear();

        public void SetFloat(string name, float value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Properties.Set(nameID, value);
        public float GetFloat(string name) => Properties.Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Properties.Get<float>(nameID);
        public void SetColor(string name, Color value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Properties.Set(nameID, value);
        public Color GetColor(string name) => Properties.Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Properties.Get<Color>(nameID);
        public void SetVector(string name, Vector4 value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => Properties.Set(nameID, value);
        public Vector4 GetVector(string name) => Properties.Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Properties.Get<Vector4>(nameID);
        public void SetTexture(string name, Texture value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Properties.Set(nameID, value);
        public Texture GetTexture(string name) => Properties.Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Properties.Get<Texture>(nameID);
    }
}
