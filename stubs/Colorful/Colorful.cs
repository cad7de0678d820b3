// Stand-in for the Colorful image-effect plug-in: BaseEffect with its material, LookupFilter3D,
// Vintage's filter names and Pixelate. No shader runs: blits copy the pixels.
using UnityEngine;

namespace Colorful
{
    public abstract class BaseEffect : MonoBehaviour
    {
        Material material;
        protected Material Material => material ?? (material = new Material(Shader.Find(GetShaderName())));
        protected abstract string GetShaderName();
        protected virtual void OnRenderImage(RenderTexture source, RenderTexture destination) => Graphics.Blit(source, destination, Material);
    }

    public class LookupFilter3D : BaseEffect
    {
        public Texture2D LookupTexture;

        // Straight through without a lookup texture, else through the material holding it.
        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (LookupTexture == null)
            {
                Graphics.Blit(source, destination);
                return;
            }
            Material.SetTexture("_LookupTex", LookupTexture);
            Graphics.Blit(source, destination, Material);
        }

        protected override string GetShaderName() => "Colorful/LookupFilter3D";
    }

    public class Vintage
    {
        public enum InstragramFilter { None, Warm, Faded }
    }

    public class Pixelate : MonoBehaviour { }
}
