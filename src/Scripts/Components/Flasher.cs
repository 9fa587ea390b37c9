using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flashes a tapped object: its sprites light up to the flash colour and return to their own colour over a short time.
/// </summary>
public static class Flasher
{
	public const float k_flashSeconds = 0.2f;
	public static readonly Color k_flashColor = new Color(1f, 1f, 1f, 1f);

	private static readonly Dictionary<SpriteRenderer, Color> s_ownColors = new Dictionary<SpriteRenderer, Color>();
	private static readonly Dictionary<SpriteRenderer, int> s_flashCounts = new Dictionary<SpriteRenderer, int>();

	public static void FlashWhite(DrawnObject drawnObject)
	{
		if (drawnObject == null || !drawnObject.isActiveAndEnabled)
			return;
		drawnObject.StartCoroutine(Flash(drawnObject.GetComponentsInChildren<SpriteRenderer>()));
	}

	private static IEnumerator Flash(SpriteRenderer[] sprites)
	{
		Color[] own = new Color[sprites.Length];
		for (int i = 0; i < sprites.Length; i++)
		{
			if (!s_ownColors.TryGetValue(sprites[i], out own[i]))
			{
				own[i] = sprites[i].color;
				s_ownColors[sprites[i]] = own[i];
			}
			int n;
			s_flashCounts.TryGetValue(sprites[i], out n);
			s_flashCounts[sprites[i]] = n + 1;
		}

		for (float t = 0f; t < k_flashSeconds; t += Time.deltaTime)
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				if (sprites[i] == null)
					continue;
				float f = t / k_flashSeconds;
				sprites[i].color = new Color(k_flashColor.r + (own[i].r - k_flashColor.r) * f, k_flashColor.g + (own[i].g - k_flashColor.g) * f,
					k_flashColor.b + (own[i].b - k_flashColor.b) * f, k_flashColor.a + (own[i].a - k_flashColor.a) * f);
			}
			yield return null;
		}

		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i] != null)
				sprites[i].color = own[i];
			int n;
			if (s_flashCounts.TryGetValue(sprites[i], out n))
			{
				if (n <= 1)
				{
					s_flashCounts.Remove(sprites[i]);
					s_ownColors.Remove(sprites[i]);
				}
				else
					s_flashCounts[sprites[i]] = n - 1;
			}
		}
	}
}
