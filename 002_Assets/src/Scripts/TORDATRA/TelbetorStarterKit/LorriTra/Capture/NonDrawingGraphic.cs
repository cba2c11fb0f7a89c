/*
 * A UI Graphic that draws nothing: its mesh is emptied and dirty marks are ignored, but it still
 * counts as a Graphic for the UI.
 */
namespace LorriTra
{
    using UnityEngine;
    using UnityEngine.UI;

    public class NonDrawingGraphic : Graphic
    {
        public override void SetMaterialDirty() { return; }
        public override void SetVerticesDirty() { return; }



        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
