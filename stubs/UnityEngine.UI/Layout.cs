// Stand-in for Unity's UI (UnityEngine.UI): layout (LayoutElement, the layout groups). Nothing is laid out: the components keep the values set on them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;

		public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
		public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get => m_Padding; set => m_Padding = value; }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] protected Vector2 m_Spacing = new Vector2(0f, 0f);
		[SerializeField] protected int m_ConstraintCount = 2;

		public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
		public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
		public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = value < 1 ? 1 : value; }
	}
}
