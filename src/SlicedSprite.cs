/*
 * Draws one quad that shows only the horizontal band of a sprite lying between two fill fractions.
 * Setting either fill marks the graphic dirty so Unity rebuilds the mesh. OnPopulateMesh applies
 * the same fractions to vertex positions and to texture coordinates, so the image is cropped in
 * place, not squeezed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SlicedSprite : Graphic
{
	public Sprite sprite;

	[SerializeField]
	private float fillA_ = 0f;
	[SerializeField]
	private float fillB_ = 1f;

	public float fillA
	{
		get
		{
			return fillA_;
		}
		set
		{
			fillA_ = value;
			SetAllDirty();
		}
	}

	public float fillB
	{
		get
		{
			return fillB_;
		}
		set
		{
			fillB_ = value;
			SetAllDirty();
		}
	}

	public override Texture mainTexture
	{
		get
		{
			// Without a sprite the graphic samples the built-in white texture.
			return sprite == null ? s_WhiteTexture : sprite.texture;
		}
	}

	protected override void OnPopulateMesh(VertexHelper vh)
	{
		Rect rect = GetPixelAdjustedRect();

		Rect spriteRect = sprite.rect;
		
		UIVertex[] vertices = new UIVertex[4];
		for (int i = 0; i < 4; i++)
		{
			vertices[i] = UIVertex.simpleVert;
			vertices[i].color = Color.white;
		}
			
		// The two fills may come in either order and are clamped to 0..1: fillA 0.8 with fillB
		// -0.2 gives a band from 0 to 0.8.
		float fmin = Mathf.Min(fillA_, fillB_);
		float fmax = Mathf.Max(fillA_, fillB_);

		fmin = Math.Max(fmin, 0f);
		fmax = Math.Min(fmax, 1f);
		// Vertices run bottom-left, bottom-right, top-right, top-left, the winding AddUIVertexQuad
		// expects.
		vertices[0].position = new Vector2(rect.xMin + rect.width * fmin, rect.yMin);
		vertices[1].position = new Vector2(rect.xMin + rect.width * fmax, rect.yMin);
		vertices[2].position = new Vector2(rect.xMin + rect.width * fmax, rect.yMax);
		vertices[3].position = new Vector2(rect.xMin + rect.width * fmin, rect.yMax);

		// UVs are pixel positions divided by the texture's size, so fill 0.5 on a 100 px sprite
		// that starts at x 0 of a 200 px texture gives u 0.25.
		vertices[0].uv0 = new Vector2((spriteRect.xMin + spriteRect.width * fmin) / sprite.texture.width, spriteRect.yMin / sprite.texture.height);
		vertices[1].uv0 = new Vector2((spriteRect.xMin + spriteRect.width * fmax) / sprite.texture.width, spriteRect.yMin / sprite.texture.height);
		vertices[2].uv0 = new Vector2((spriteRect.xMin + spriteRect.width * fmax) / sprite.texture.width, spriteRect.yMax / sprite.texture.height);
		vertices[3].uv0 = new Vector2((spriteRect.xMin + spriteRect.width * fmin) / sprite.texture.width, spriteRect.yMax / sprite.texture.height);
		
		// Clearing drops the previous mesh so only this quad is drawn.
		vh.Clear();
		vh.AddUIVertexQuad(vertices);
	}
}
