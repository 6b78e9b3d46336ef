/*
 * Exposes the multiline mesh operations through IMeshDataBuilder by forwarding each call to one
 * MultilineMeshDataBuilder created at construction.
 */
using System.Collections.Generic;
using PrivoDex.Support;
using UnityEngine;

namespace PrivoDex.TextMesh
{
    internal class MultilineMeshProvider : IMeshDataBuilder
    {
        private MultilineMeshDataBuilder m_builder;
        private bool m_enableDebugMesh;
        
        public MultilineMeshProvider(bool enableDebugMesh)
        {
            m_builder = new MultilineMeshDataBuilder();
            m_enableDebugMesh = enableDebugMesh;
        }

        public void Build(Multiline ml, MelnoliaTextStyle fontStyle, UnityEngine.Rect rect, UnityEngine.Color32 textColor, out List<UIVertex> vbo)
        {
            // The builder assigns a fresh list to vbo on every call.
            m_builder.Build(ml, fontStyle, rect, textColor, out vbo);
        }

		public void RebuildEffects(MelnoliaTextStyle fontStyle, ref List<UIVertex> vbo)
		{
			m_builder.RebuildEffects(fontStyle, ref vbo);
		}

		public void Recolor(Color32 textColor, ref List<UIVertex> vbo)
		{
			m_builder.Recolor(textColor, ref vbo);
		}

        public void DrawDebugMesh(Matrix4x4 worldMatrix, List<UIVertex> vbo)
        {
            // Supplies a fixed line colour, so callers of this overload pass only the matrix and
            // vertex list.
            m_builder.DrawDebugMesh(worldMatrix, vbo, 0xff00ff00);
        }
    }
}
