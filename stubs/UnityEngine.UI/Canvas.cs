// Stand-in for the UI types of Unity's engine that live in namespace UnityEngine (Canvas, CanvasGroup,
// CanvasRenderer, Font and FontStyle, RectOffset). Nothing is drawn: they keep the values set on them.
using System;

namespace UnityEngine
{
	public enum FontStyle { Normal = 0 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;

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
		public bool ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		private float _alpha = 1f;

		public void SetAlpha(float alpha) => _alpha = alpha;
	}

	public sealed class Font : Object
	{
		public Font() { }

		/// <summary>
		/// Empty here; Unity renders the requested characters into the font texture.
		/// </summary>
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
	}
}
