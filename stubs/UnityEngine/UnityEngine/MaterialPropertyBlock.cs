// Stand-in for the Unity engine: MaterialPropertyBlock, per-renderer shader property overrides (a key/value store).
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties Properties = new ShaderProperties();

        public void Clear() => Properties.Clear();

        public void SetFloat(string name, float value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetColor(string name, Color value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetVector(string name, Vector4 value) => Properties.Set(Shader.PropertyToID(name), value);
        public void SetTexture(string name, Texture value) => Properties.Set(Shader.PropertyToID(name), value);
    }
}
