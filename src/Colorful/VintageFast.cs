/*
 * Applies a preset colour look by swapping the 3D lookup texture used by its base filter just
 * before each render.
 */
using UnityEngine;

namespace Colorful {
	[ExecuteInEditMode]
	[AddComponentMenu("Colorful FX/Color Correction/Vintage")]
	[HelpURL("http://docs.example/colorful/doc/color-correction/vintage-fast.html")]
	public class VintageFast : LookupFilter3D {
		public Vintage.InstragramFilter Filter;
		
		protected Vintage.InstragramFilter m_CurrentFilter;

		protected override void OnRenderImage(RenderTexture source, RenderTexture destination) {

			// The texture is reloaded only when the selection changes. None clears the lookup; any
			// other value loads a texture named after the enum member.
			if (Filter != m_CurrentFilter) {
				m_CurrentFilter = Filter;

				if (Filter == Vintage.InstragramFilter.None)
					LookupTexture = null;
				else
					LookupTexture = Resources.Load<Texture2D>("InstagramFast/" + Filter.ToString());
			}
			
			base.OnRenderImage(source, destination);
		}
	}
}
