using System;
using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;
using UnityEngine;

namespace PrivoDex.TextMesh
{
	/// <summary>
	/// Multiline.
	/// Keeps track of the precomputed lines.
	/// </summary>
	internal class Multiline
	{
		private FontInfo m_fontInfo;
		private MelnoliaTextStyle m_fontStyle;
		private List<LineInfo> m_lineInfoList;
		
		// cachedMax
		private float m_maxLineWidth;
		
		/// <summary>
		/// Multiline handles the line splicing
		/// </summary>
		/// <param name="fontInfo">Font info needed for mesh generation</param>
		/// <param name="fontStyle">Font style needed for mesh generation</param>
		public Multiline(FontInfo fontInfo, MelnoliaTextStyle fontStyle)
		{
			m_fontInfo = fontInfo;
			m_fontStyle = fontStyle;
			m_lineInfoList = new List<LineInfo>();
			m_maxLineWidth = 0.0f;
		}
	
		public FontInfo FontInfo
		{
			get
			{
				return m_fontInfo;
			}
			set
			{
				// Changing the font changes every measured width, so all lines are measured again
				// before the cached maximum is rebuilt.
				if (value != m_fontInfo)
				{
					var it = m_lineInfoList.GetEnumerator();
					m_fontInfo = value;
					while (it.MoveNext())
					{
						Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, it.Current);
					}

					RecomputeMaxLineWidth();
				}
			}
		}

		public MelnoliaTextStyle FontStyle
		{
			set
			{
				if (value != m_fontStyle)
				{
					var it = m_lineInfoList.GetEnumerator();
					m_fontStyle = value;
					while (it.MoveNext())
					{
						Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, it.Current);
					}

					RecomputeMaxLineWidth();
				}
			}
		}

		public void SetNumberOfLines(int numLines)
		{
			// clear lines above
			var count = m_lineInfoList.Count;
			if (numLines < count)
			{
				// Removed lines may have held the maximum width, so it is recomputed.
				m_lineInfoList.RemoveRange(numLines, count - numLines);
				RecomputeMaxLineWidth();
			}
			else
			{
				for(int i = numLines - count; i > 0; --i)
				{
					// New slots hold the shared empty line until ReplaceLine fills them.
					m_lineInfoList.Add(LineInfo.Empty);
				}
			}
		}

		public void ReplaceLine(int index, Substring ss)
		{
			var oldLine = m_lineInfoList[index];
			SetNewLine(index, ss);
			// The maximum is recomputed only when the replaced line may have held it; a wider new
			// line was already taken in by SetNewLine.
			if (m_maxLineWidth == oldLine.width)
			{
				RecomputeMaxLineWidth();
			}
		}

		private void RecomputeMaxLineWidth()
		{
			m_maxLineWidth = 0.0f;
			for(int i = m_lineInfoList.Count - 1; i >= 0; --i)
			{
				m_maxLineWidth = Mathf.Max(m_maxLineWidth, m_lineInfoList[i].width);
			}
		}

		private void SetNewLine(int index, Substring ss)
		{
			// create a new line info, precompute, and replace/add
			var li = new LineInfo(ss);
			// compute
			Helper.PrecomputeSimple(m_fontInfo, m_fontStyle, li);
			m_maxLineWidth = Math.Max(m_maxLineWidth, li.width);
			m_lineInfoList[index] = li;
		}
		
		public int GetTotalNumGraphic()
		{
			int totalNumGraphic = 0;
			for(int i = 0; i < m_lineInfoList.Count; ++i)
			{
				totalNumGraphic += m_lineInfoList[i].numGraphic;
			}
			return totalNumGraphic;
		}
		
		public float GetLineWidth(int lineNum)
		{
			return m_lineInfoList[lineNum].width;
		}

		/// <summary>
		/// Computes the mesh bounding rect with provided container rect.
		/// </summary>
		/// <returns>The mesh bounding rect.</returns>
		/// <param name="fontStyle">font texture description</param>
		/// <param name="rect">Container rect.</param>
		public Rect ComputeMeshBoundingRect(MelnoliaTextStyle fontStyle, Rect rect, float forcedWidth = float.NaN)
		{
			float mw = m_maxLineWidth;
			if (forcedWidth > 0)
			{
				// A positive forcedWidth stands in for the measured maximum for this call only; it
				// is divided by size because widths are kept in character units. NaN fails the
				// test and is ignored.
				m_maxLineWidth = forcedWidth / fontStyle.m_CharacterSize;
			}
			
			float left = rect.x;
			float topLineBaseline = ComputeBottomOfTopLine(fontStyle, rect);
			float rightBounds = left + fontStyle.m_CharacterSize * m_maxLineWidth;
			float bottomBounds = topLineBaseline;
			
			// Restores the cached maximum so the forced width never persists.
			m_maxLineWidth = mw;

			if (m_lineInfoList.Count > 0)
			{
				topLineBaseline -= fontStyle.m_LineSpacing * fontStyle.m_CharacterSize * (m_lineInfoList.Count - 1);
				bottomBounds += fontStyle.m_CharacterSize;
			}
				
			return new Rect(left, topLineBaseline, rightBounds - left, bottomBounds - topLineBaseline);
		}
		
		/// <summary>
		/// Generates mesh data for the slug with the provided bounding rect
		/// NOTE: This method uses Unity3d specific API
		/// </summary>
		internal void BuildTo(MelnoliaTextStyle fontStyle, Rect rect, Color32 textColor, ref List<UIVertex> vbo)
		{
			if (m_fontInfo == null)
			{
				return;
			}
			
			float x = rect.x;
			float topLineBaseline = ComputeBottomOfTopLine(fontStyle, rect);
			
			float left = x;
			
			
			for(int i = 0; i < m_lineInfoList.Count; ++i)
			{
				// align based on alignment

				float lineWidth = GetLineWidth(i);
				
				switch (fontStyle.m_Alignment)
				{
				case TextAnchor.LowerRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.UpperRight:
					left = rect.xMax - lineWidth * fontStyle.m_CharacterSize;
					break;
				case TextAnchor.LowerCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.UpperCenter:
					// Equal to the rect centre minus half the line width in world units.
					left = rect.xMax - lineWidth * fontStyle.m_CharacterSize * 0.5f - rect.width * 0.5f;
					break;
				case TextAnchor.LowerLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.UpperLeft:
				default:
					left = x;
					break;
				}

				Helper.BuildToSimple(m_fontInfo, m_lineInfoList[i].substring, fontStyle, left, topLineBaseline, rect, textColor, ref vbo);

				// Lines move downward, so each baseline is one lineHeight below the one before.
				topLineBaseline -= fontStyle.lineHeight;
			}
		}
		
		
		/// <summary>
		/// Computes the bottom of the top line in the provided rect from a Unity3d UI (top-left positioned) space.
		/// NOTE: Text is always drawn with its baseline as determined by fnt
		/// </summary>
		/// <returns>The bottom of top line.</returns>
		/// <param name="fontStyle">privodex texture description.</param>
		/// <param name="rect">Container rect.</param>
		private float ComputeBottomOfTopLine(MelnoliaTextStyle fontStyle, Rect rect)
		{
			float topLineBaseline = 0;
			switch (fontStyle.m_Alignment)
			{
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				topLineBaseline = rect.yMin;
				int estimatedLineFit = 0;
				float availableHeight = rect.height - fontStyle.m_CharacterSize;
				if (availableHeight >= 0)
				{
					// Counts how many lines fit, e.g. height 100, size 20, lineHeight 30 gives 1 +
					// floor(80/30) = 3. The baseline of the top line is then raised so the last
					// fitting line sits on yMin.
					estimatedLineFit = 1 + Mathf.FloorToInt((rect.height - fontStyle.m_CharacterSize)/Mathf.Max(fontStyle.lineHeight, 0.001f));
				}
				estimatedLineFit = Math.Min(estimatedLineFit, m_lineInfoList.Count);
				if (estimatedLineFit > 1)
				{
					topLineBaseline += (estimatedLineFit-1) * fontStyle.lineHeight;
				}
				break;
				
			case TextAnchor.MiddleLeft:
			case TextAnchor.MiddleCenter:
			case TextAnchor.MiddleRight:
				int estimatedLineFitUpper = Mathf.FloorToInt((rect.height - fontStyle.m_CharacterSize)/Mathf.Max(fontStyle.lineHeight, 0.001f));
				// Capped at the line count minus one because this counts gaps between lines, not
				// lines.
				estimatedLineFitUpper = Mathf.Min(estimatedLineFitUpper, Mathf.Max(m_lineInfoList.Count-1, 0)); // 0 counts as 1, but lines returns 0 for walking
				float totalHeight = fontStyle.m_CharacterSize + estimatedLineFitUpper * fontStyle.lineHeight;
				
				// Centres the block, e.g. 3 lines at size 20 with lineHeight 30 are 80 tall, so
				// the top is 40 above the centre.
				float topEdgeOfTextBlock = rect.yMin + rect.height/2 + totalHeight/2;
				topLineBaseline = topEdgeOfTextBlock - fontStyle.m_CharacterSize;
				break;
				
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
			default:
				topLineBaseline = rect.yMax - fontStyle.m_CharacterSize;
				break;
			}

			return topLineBaseline;
		}
		
	}
}
