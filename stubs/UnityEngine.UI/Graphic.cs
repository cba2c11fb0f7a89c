// Stand-in for Unity's UI (UnityEngine.UI): the graphics (Graphic, MaskableGraphic, Text, Image),
// the mesh effects (Shadow, Outline) and the mask. Nothing is drawn: each keeps the values set on it.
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
		public void Dispose() => Clear();
	}

	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);
		[NonSerialized] private CanvasRenderer _canvasRenderer;

		public virtual Color color { get => m_Color; set => m_Color = value; }

		public RectTransform rectTransform => transform as RectTransform;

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
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		/// <summary>
		/// Unity's Graphic fills a quad for its rect here; this stub only clears the helper, so no
		/// vertices are counted.
		/// </summary>
		protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private Font m_Font;
		[SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
		[SerializeField] private bool m_BestFit;
		[SerializeField] private int m_MaxSize = 40;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
		public Font font { get => m_Font; set => m_Font = value; }
		public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
		public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
		public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }

		public override string ToString() => base.ToString() + " \"" + m_Text + "\"";
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
	}

	public class Shadow : BaseMeshEffect
	{
	}

	/// <summary>
	/// Shadow and Outline have no members here, while Unity's carry an effect colour and distance
	/// and change the mesh.
	/// </summary>
	public class Outline : Shadow { }

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
	}
}
