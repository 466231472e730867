// Replacement for the Colorful image-effects library: the base class keeps the effect's material,
// made from its shader on first use; the three effects that AttackScreen switches on and off.
// Own code, written from its callers; nothing is drawn.
using UnityEngine;

public class CC_Base : MonoBehaviour {
	public Shader shader;
	Material m_Material;

	protected Material material {
		get {
			if (m_Material == null) m_Material = new Material(shader);
			return m_Material;
		}
	}
}

public class CC_DoubleVision : CC_Base { }

public class CC_RGBSplit : CC_Base { }

public class CC_PhotoFilter : CC_Base { }
