using System.Collections.Generic;
using UnityEngine;

// One step of the land's death: how dark it is drawn and how many heal points it takes to bring it back.
public class DeadLevel
{
	public int Level;
	public int HP;
	public float Saturation;
	public float Brightness;
	public int RevivalPoints;

	private static Dictionary<string, Material> s_materials = new Dictionary<string, Material>();

	public DeadLevel(int level, int hp, float saturation, float brightness, int revivalPoints)
	{
		this.Level = level;
		this.HP = hp;
		this.Saturation = saturation;
		this.Brightness = brightness;
		this.RevivalPoints = revivalPoints;
	}

	public Color Tint
	{
		get
		{
			float grey = this.Brightness * (1f - this.Saturation);
			return new Color(grey + this.Brightness * this.Saturation, grey, grey, 1f);
		}
	}

	// One shared copy of the sprite's material per dead level, tinted as that level of death.
	public static Material GetSharedMaterialForSpriteAtDeadLevel(SpriteRenderer renderer, DeadLevel deadLevel)
	{
		string key = ((renderer.sharedMaterial != null) ? renderer.sharedMaterial.name : "Sprite") + "_DeadLevel" + deadLevel.Level;
		Material material;
		if (!s_materials.TryGetValue(key, out material))
		{
			material = (renderer.sharedMaterial != null) ? new Material(renderer.sharedMaterial) : new Material(Shader.Find("Sprites/Default"));
			material.name = key;
			material.color = deadLevel.Tint;
			s_materials[key] = material;
		}
		return material;
	}
}
