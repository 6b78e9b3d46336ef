/*
 * Turns a Multiline into a flat UIVertex list with four vertices per visible glyph, and patches an
 * existing list in place when only the effect packing or colour changes. The in-place passes walk
 * the list in steps of four, relying on Build having emitted whole quads. Each pass rewrites one
 * field per vertex and leaves positions and UVs untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using PrivoDex.Support;
using PrivoDex.Font;

namespace PrivoDex.TextMesh
{
	internal class MultilineMeshDataBuilder : IMeshDataBuilder
	{
		public MultilineMeshDataBuilder()
		{
		}

		public void Build(Multiline ml, MelnoliaTextStyle fontStyle, Rect rect, Color32 textColor, out List<UIVertex> vbo)
		{
            // 1) we first get our numbers
			int numGraphics = ml.GetTotalNumGraphic();
            // 6 indices 4 verteices per graphic
			int numVertices = numGraphics * Helper.k_verticesPerCharacter;

			// Capacity matches what BuildToSimple will add, because it and PrecomputeSimple both
			// count only glyphs with nonzero TextureTilingX, so the list need not grow while
			// filling.
			vbo = new List<UIVertex>(numVertices);

			ml.BuildTo(fontStyle, rect, textColor, ref vbo);
		}

		public void RebuildEffects(MelnoliaTextStyle fontStyle, ref List<UIVertex> vbo)
		{
			var newEffectData = Helper.PackEffects(fontStyle.m_GlowWidth, fontStyle.m_GlowFeather, fontStyle.m_Weight, fontStyle.m_OutlineWidth);
			int count = vbo.Count;
			for(var i = 0; i < count; i+=4)
			{
				// UIVertex is a struct, so each vertex is copied out, changed and stored back;
				// assigning through vbo[i].uv1.x directly would not compile.
				UIVertex vertex;
				// assuming we have all these
				vertex = vbo[i];
				vertex.uv1.x = newEffectData;
				vbo[i] = vertex;
				
				vertex = vbo[i+1];
				vertex.uv1.x = newEffectData;
				vbo[i+1] = vertex;
				
				vertex = vbo[i+2];
				vertex.uv1.x = newEffectData;
				vbo[i+2] = vertex;
				
				vertex = vbo[i+3];
				vertex.uv1.x = newEffectData;
				vbo[i+3] = vertex;
			}
		}

		public void Recolor(Color32 textColor, ref List<UIVertex> vbo)
		{
			int count = vbo.Count;
			for(var i = 0; i < count; i+=4)
			{
				UIVertex vertex;
				// assuming we have all these
				vertex = vbo[i];
				vertex.color = textColor;
				vbo[i] = vertex;

				vertex = vbo[i+1];
				vertex.color = textColor;
				vbo[i+1] = vertex;

				vertex = vbo[i+2];
				vertex.color = textColor;
				vbo[i+2] = vertex;
				
				vertex = vbo[i+3];
				vertex.color = textColor;
				vbo[i+3] = vertex;
			}
		}

		public void DrawDebugMesh(Matrix4x4 worldMatrix, List<UIVertex> vbo, uint lineColor)
		{
			// super simple render
			// for each quad, draw a square with gizmos
			
			var debugDrawer = new DebugLine(lineColor);
			var vertices = new Vector3[4];
			// One array is reused for every quad; Build emits each quad as TL, TR, BR, BL, and the
			// first two are swapped before DrawBox.
			for (int i = 0; i < vbo.Count; i+=4)
			{
				// quad vertices are ordered now UL, UR, LR, LL (order of degrees)
				vertices[0] = worldMatrix.MultiplyPoint3x4(vbo[i+1].position); // ur
				vertices[1] = worldMatrix.MultiplyPoint3x4(vbo[i+0].position); // ul
				vertices[2] = worldMatrix.MultiplyPoint3x4(vbo[i+2].position); // lr
				vertices[3] = worldMatrix.MultiplyPoint3x4(vbo[i+3].position); // ll
				
				debugDrawer.DrawBox(vertices[0], vertices[1], vertices[2], vertices[3]);
			}
			
		}
			
	}
}
