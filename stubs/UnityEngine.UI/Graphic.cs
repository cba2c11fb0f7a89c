// Stand-in for Unity's UI (UnityEngine.UI): the graphics (Graphic, MaskableGraphic, Text, Image, RawImage),
// the mesh effects (Shadow, Outline) and the masks. Nothing is drawn: each keeps the values set on it.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Stands for the mesh a graphic would fill; nothing is drawn, so it only counts.</summary>
	public class VertexHelper : IDisposable
	{
		public int currentVertCount { get; private set; }
		public int currentIndexCount { get; private set; }
		public void Clear() { currentVertCount = 0; currentIndexCount = 0; }
		public void AddTriangle(int idx0, int idx1, int idx2) => currentIndexCount += 3;
		public void Dispose() => Clear();
	}

	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);
		[SerializeField] private bool m_RaycastTarget = true;
		[SerializeField] protected Material m_Material;
		[NonSerialized] private CanvasRenderer _canvasRenderer;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
		public virtual Material material { get => m_Material; set => m_Material = value; }

		public RectTransform rectTransform => transform as RectTransform;

		/// <summary>The nearest Canvas among this object and its parents.</summary>
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					var c = t.GetComponent<Canvas>();
					if (c != null) return c;
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (_canvasRenderer == null)
				{
					_canvasRenderer = GetComponent<CanvasRenderer>();
					if (_canvasRenderer == null) _canvasRenderer = gameObject.AddComponent<CanvasRenderer>();
				}
				return _canvasRenderer;
			}
		}

		// Nothing is drawn: marking dirty does nothing.
		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private bool m_BestFit;
		[SerializeField] private int m_MinSize = 10;
		[SerializeField] private int m_MaxSize = 40;
		[SerializeField] private bool m_RichText = true;
		[SerializeField] private float m_LineSpacing = 1f;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
		public Font font { get => m_Font; set => m_Font = value; }
		public int fontSize { get => m_FontSize; set => m_FontSize = value; }
		public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
		public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
		public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
		public int resizeTextMinSize { get => m_MinSize; set => m_MinSize = value; }
		public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }
		public bool supportRichText { get => m_RichText; set => m_RichText = value; }
		public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }

		public override string ToString() => base.ToString() + " \"" + m_Text + "\"";
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

		[SerializeField] private Sprite m_Sprite;
		[NonSerialized] private Sprite m_OverrideSprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1f;
		[SerializeField] private bool m_FillClockwise = true;
		[SerializeField] private int m_FillOrigin;
		[SerializeField] private bool m_PreserveAspect;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
		public Type type { get => m_Type; set => m_Type = value; }
		public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
		public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
		public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
		public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }

		/// <summary>Nothing is drawn, no native size to take: no-op.</summary>
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public Graphic graphic => GetComponent<Graphic>();
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
		[SerializeField] private bool m_UseGraphicAlpha = true;

		public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
		public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }
		public bool useGraphicAlpha { get => m_UseGraphicAlpha; set => m_UseGraphicAlpha = value; }

		public override void ModifyMesh(VertexHelper vh) { }
	}

	public class Outline : Shadow { }

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
		[SerializeField] private bool m_ShowMaskGraphic = true;
		public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
		public RectTransform rectTransform => transform as RectTransform;
	}

	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : UIBehaviour
	{
		public RectTransform rectTransform => transform as RectTransform;
	}
}
