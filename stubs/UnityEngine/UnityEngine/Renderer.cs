// Stand-in for the Unity engine: Renderer, SpriteRenderer and MeshRenderer (state only, never drawn).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private static readonly List<string> s_SortingLayers = new List<string> { "Default" };
        private bool m_Enabled = true;
        private Material m_SharedMaterial;
        private Material m_Material;
        private MaterialPropertyBlock m_PropertyBlock;
        private int m_SortingLayerID;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// Unity's isVisible means some camera renders the object; this stub only checks the
        /// enabled flag and whether the GameObject is active.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;

        public int sortingOrder { get; set; }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            // IDs here are positions in a list that any new name extends, whereas Unity's layers
            // come from project settings and their IDs are not list positions.
            get { return m_SortingLayerID >= 0 && m_SortingLayerID < s_SortingLayers.Count ? s_SortingLayers[m_SortingLayerID] : ""; }
            set { m_SortingLayerID = SortingLayerToID(value); }
        }

        internal static int SortingLayerToID(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return 0;
            }
            int id = s_SortingLayers.IndexOf(layerName);
            if (id < 0)
            {
                s_SortingLayers.Add(layerName);
                id = s_SortingLayers.Count - 1;
            }
            return id;
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Material != null ? m_Material : m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_Material = null;
            }
        }

        public Material material
        {
            get
            {
                if (m_Material == null && m_SharedMaterial != null)
                {
                    m_Material = new Material(m_SharedMaterial);
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_SharedMaterial = value;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (m_PropertyBlock == null)
            {
                properties.Clear();
            }
            else
            {
                properties.Properties.CopyFrom(m_PropertyBlock.Properties);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_PropertyBlock = null;
                return;
            }
            if (m_PropertyBlock == null)
            {
                m_PropertyBlock = new MaterialPropertyBlock();
            }
            m_PropertyBlock.Properties.CopyFrom(properties.Properties);
        }

        protected virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                // Size is only scaled and not grown for rotation, so a rotated renderer gets a
                // smaller box here than Unity's world-space bounds, which enclose the rotated box.
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(t.TransformPoint(local.center), size);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        protected override Bounds LocalBounds => sprite != null ? sprite.bounds : base.LocalBounds;
    }

    public class MeshRenderer : Renderer
    {
        protected override Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                {
                    return filter.sharedMesh.bounds;
                }
                return base.LocalBounds;
            }
        }
    }
}
