using UnityEngine.UI;

/// <summary>
/// A Graphic that draws nothing and only catches touches.
/// </summary>
public class GraphicCast : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
