using UnityEngine;

// Draws this object's renderers just in front of (or behind) an NGUI widget, whose draw order they follow.
public class Component_RenderQueueModifier : MonoBehaviour {
	private const int k_uiBaseRenderQueue = 3000;

	private UIWidget m_widget;
	private RenderQueueModifierID m_type = RenderQueueModifierID.FRONT;

	public void Init( UIWidget widget ) {
		Init( widget, RenderQueueModifierID.FRONT );
	}

	public void Init( UIWidget widget, RenderQueueModifierID type ) {
		m_widget = widget;
		m_type = type;
		Apply();
	}

	private void LateUpdate() {
		Apply();
	}

	private void Apply() {
		if ( m_widget == null )
			return;
		int queue = k_uiBaseRenderQueue + m_widget.depth + ( m_type == RenderQueueModifierID.FRONT ? 1 : -1 );
		foreach ( Renderer r in GetComponentsInChildren<Renderer>( true ) )
			r.material.renderQueue = queue;
	}
}
