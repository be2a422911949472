// Stand-in for Unity's rendering parts (Renderer, SpriteRenderer, MeshRenderer/Filter, Mesh, Material, Texture, Sprite,
// LineRenderer, ParticleSystem, Gizmos): they keep their state and draw nothing.
namespace UnityEngine
{
    /// <summary>
    /// Textures, sprites and materials only hold data. The derived values are the per-renderer
    /// material copy, mesh bounds taken from the vertices, and particle liveness measured in game
    /// time.
    /// </summary>
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Rect textureRect => rect;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
        public int renderQueue = 2000;
        public Material() { }
        public Material(Material source)
        {
            name = source.name; color = source.color; mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale; renderQueue = source.renderQueue;
        }
    }

    public class Renderer : Component
    {
        Material own;
        public bool enabled = true;
        public Material sharedMaterial;
        public int sortingOrder, sortingLayerID;

        // Like Unity, the first read of material gives this renderer its own copy of the shared one.
        public Material material
        {
            get { if (own == null) own = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); return own; }
            set { own = value; sharedMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unity gives the filter its own copy of the shared mesh on first read. This returns the
        /// shared mesh itself, so edits reach every filter that shares it.
        /// </summary>
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    // Emits nothing; it counts as alive while playing (and looping, or for duration seconds of game time).
    public class ParticleSystem : Component
    {
        float startTime;
        bool playing;
        public float duration = 1f;
        public bool loop;

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() => playing = false;
        public void Clear() { }
        public bool isPlaying => playing && (loop || Time.time - startTime < duration);
        public bool IsAlive(bool withChildren = true)
        {
            if (isPlaying) return true;
            if (withChildren)
                foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this && p.isPlaying) return true;
            return false;
        }
    }
}
