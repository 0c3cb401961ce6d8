/*
 * Invisible UI Graphic that ignores dirty marks and emits an empty mesh, yet remains a raycast
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

public class NonDrawingGraphic : Graphic
{
	public override void SetMaterialDirty() { return; }
	public override void SetVerticesDirty() { return; }
	
	protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
}
