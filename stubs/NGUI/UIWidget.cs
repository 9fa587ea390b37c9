// Stand-in for NGUI's widgets (UIWidget, UIBasicSprite, UISprite, UI2DSprite, UITexture, UILabel): each keeps its state; drawing is plain.
using UnityEngine;

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;

    public virtual Texture mainTexture { get; set; }

    public override float alpha { get { return color.a; } set { color.a = value; } }

    // Corners around the centre of the widget, in its own space: bottom-left, top-left, top-right, bottom-right.
    public Vector3[] localCorners
    {
        get
        {
            float x = width * 0.5f, y = height * 0.5f;
            return new[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
        }
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    // The rectangle (x, y from its bottom-left corner) in the parent's space.
    public void SetRect(float x, float y, float width, float height)
    {
        SetDimensions(Mathf.RoundToInt(width), Mathf.RoundToInt(height));
        transform.localPosition = new Vector3(x + width * 0.5f, y + height * 0.5f, transform.localPosition.z);
    }

    public void ResizeCollider() { }
}

public class UIBasicSprite : UIWidget
{
    float m_fillAmount = 1f;

    public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
}

public class UI2DSprite : UIBasicSprite
{
}

public class UITexture : UIBasicSprite
{
    public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
    public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 1f);
    public int fontSize { get; set; } = 16;
}
