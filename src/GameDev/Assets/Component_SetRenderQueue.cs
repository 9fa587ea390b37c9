/*
 * Gives this object's renderer, or its particle system's renderer, a private copy of the shared
 * material with the chosen render queue. That copy is destroyed along with the component.
 */
using UnityEngine;

public class Component_SetRenderQueue : MonoBehaviour
{
	private const int k_DEFAULT_RENDER_QUEUE = 3000;
	/// <summary>
	/// Init must run before Start to have any effect, since Start reads this value once.
	/// </summary>
	public int m_renderQueue = k_DEFAULT_RENDER_QUEUE;
	private Material m_material;

	public void Init(int renderQueue)
	{
		m_renderQueue = renderQueue;
	}
	
	// Use this for initialization
	void Start ()
	{
		Renderer renderer = GetComponent<Renderer>();
		if(renderer == null)
		{
			ParticleSystem particleSystem = GetComponent<ParticleSystem>();
			if(particleSystem != null)
			{
				renderer = particleSystem.GetComponent<Renderer>();
			}
		}

		if(renderer != null)
		{
			m_material = new Material(renderer.sharedMaterial);
			m_material.renderQueue = m_renderQueue;
			renderer.material = m_material;
		}
	}

	void OnDestroy()
	{
		if(m_material != null)
		{
			Destroy(m_material);
		}
	}
}
