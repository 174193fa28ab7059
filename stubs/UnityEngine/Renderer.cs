// Stand-in for the engine: renderer base; holds what is set, draws nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        // The values last given to SetPropertyBlock; null when none are set.
        private MaterialPropertyBlock propertyBlock;

        // A 1 x 1 box around the object's position, scaled by the transform chain's scale.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = Vector3.one;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Vector3 local = t.localScale;
                    scale = new Vector3(scale.x * local.x, scale.y * local.y, scale.z * local.z);
                }

                Vector3 size = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), 0f);
                return new Bounds(transform.position, size);
            }
        }

        // Copies the block's values into the renderer; null clears them.
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                propertyBlock = null;
                return;
            }

            propertyBlock = new MaterialPropertyBlock();
            propertyBlock.CopyFrom(properties);
        }

        // Replaces the block's values with the renderer's.
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyFrom(propertyBlock);
        }

        // For the host: the values set through SetPropertyBlock, or null.
        internal MaterialPropertyBlock CurrentPropertyBlock
        {
            get { return propertyBlock; }
        }
    }
}
