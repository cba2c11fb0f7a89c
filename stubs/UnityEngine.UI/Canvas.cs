// Stand-in for the UI types of Unity's engine that live in namespace UnityEngine (Canvas, CanvasGroup,
// CanvasRenderer, Font and the text enums, RectOffset). Nothing is drawn: they keep the values set on them.
using System;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
		LowerLeft = 6, LowerCenter = 7, LowerRight = 8
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
		public bool overrideSorting;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		/// <summary>True when no parent holds a Canvas.</summary>
		public bool isRootCanvas => ParentCanvas(transform.parent) == null;

		/// <summary>The top-most Canvas among this one's parents (this one if none).</summary>
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Canvas c = ParentCanvas(transform.parent); c != null; c = ParentCanvas(c.transform.parent))
					root = c;
				return root;
			}
		}

		private static Canvas ParentCanvas(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				var c = t.GetComponent<Canvas>();
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>Nothing is laid out or drawn: no-op.</summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float _alpha = 1f;
		public float alpha { get => _alpha; set => _alpha = Math.Clamp(value, 0f, 1f); }
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		private float _alpha = 1f;
		private Color _color = new Color(1f, 1f, 1f, 1f);
		public bool cull;

		public void SetAlpha(float alpha) => _alpha = alpha;
		public float GetAlpha() => _alpha;
		public void SetColor(Color color) => _color = color;
		public Color GetColor() => _color;
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }

		public int fontSize;
		public bool dynamic = true;

		/// <summary>Nothing is rendered: no glyph atlas to fill.</summary>
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left; this.right = right; this.top = top; this.bottom = bottom;
		}
		public int horizontal => left + right;
		public int vertical => top + bottom;
		public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
	}
}
