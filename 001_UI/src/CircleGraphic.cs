using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI graphic that draws a filled regular polygon approximating a circle, sized by the rect and the
/// pivot.
/// </summary>
[ExecuteInEditMode]
public class CircleGraphic : MaskableGraphic
{
    [Range(0.0f, 1.0f)]
    public float radiusRatio = 0.5f;

    [Range(0, 6)]
    public int circleResolution = 1;

    protected CircleGraphic()
    {
        // Uses the VertexHelper path so OnPopulateMesh below builds the mesh.
        this.useLegacyMeshGeneration = false;
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        var pivot = this.rectTransform.pivot;
        var rect = this.rectTransform.rect;

        // compute the distance to the outer beefs which depends on the pivot of the rect
        var distX = rect.width * Mathf.Max(1f - pivot.x, pivot.x);
        var distY = rect.height * Mathf.Max(1f - pivot.y, pivot.y);

        // bounding radius of the disk
        var radius = Mathf.Sqrt(distX * distX + distY * distY) * radiusRatio;

        // number of vertexes depends on the circleResolution
        var numVertexes = 4 << circleResolution;

        // color32 is easier to deal with than strange float values
        var vertexColor = (Color32)color;

        vh.Clear();

        // compute the vertexes.
        for(var i = 0; i < numVertexes; i++)
        {
            var angle = 2 * Mathf.PI / numVertexes * i;

            var c = Mathf.Cos(angle);
            var s = Mathf.Sin(angle);
            var dir = new Vector2(c, s);
            vh.AddVert(dir * radius, vertexColor, dir);
        }

        // now make the triangles.
        // the triangles are 0, i+1, i+2
        for(int i = numVertexes - 2, last = 0; last < i; last++)
        {
            var cur = last + 1;
            var next = (last + 2) % numVertexes;

            vh.AddTriangle(0, cur, next);
        }

        // The mesh is done! It is automatically uploaded into the canvas.
    }
}
