using System;
using UnityEngine;
using System.Collections.Generic;
using PrivoDex.Font;
using PrivoDex.Support;

namespace PrivoDex.TextMesh
{
	internal static class Helper
	{
		public const ushort k_TabCharacter = 9;
		public const float k_TabSize = 4.0f;
		
		public const int k_verticesPerCharacter = 4;
		public const int k_indicesPerCharacter = 6;

		
		private static ushort GetTransformedCharID(ETextTransform transform, char inputChar)
		{
			switch (transform) {
			case ETextTransform.lowerCase:
				return Char.ToLower(inputChar);
			case ETextTransform.upperCase:
				return Char.ToUpper(inputChar);
			default:
				return inputChar;
			}	
		}
		
		private static float HandleNonPrintingCharacter(ushort id)
		{
			// only tabs add advance for characters the font doesn't contain
			switch (id)
			{
			case Helper.k_TabCharacter:
				return k_TabSize;
				
			case ' ':
				break;

			default:
				break;
			}
			return 0.0f;
		}
		
		/// <summary>
		/// Measures a line in units of character size, adding kerning against the previous found
		/// glyph plus advance and spacing. Only glyphs with a non-zero texture tiling count as
		/// graphics, matching the quads BuildToSimple emits.
		/// </summary>
		public static void PrecomputeSimple(FontInfo fontInfo, MelnoliaTextStyle fontStyle, LineInfo lineInfo)
		{
			int numGraphic = 0;
			float advance = 0.0f;
			float width = 0.0f;
			// pred variables
			int  runEnd;
			string runString;
			ushort prevId;
			
			runEnd  = lineInfo.substring.realStartIndex + lineInfo.substring.length;
			runString = lineInfo.substring.realString;
			prevId  = 0;
			
			// With no font or style the line measures 0 wide with no graphics, instead of failing.
			if (fontInfo != null && fontStyle != null)
			{
				for(int i = lineInfo.substring.realStartIndex; i < runEnd; ++i)
				{
					ushort id;
					
					id = GetTransformedCharID(fontStyle.m_Transform, runString[i]);
					var charInfo = fontInfo.GetCharInfo(id);
					
					if (charInfo != null)
					{
						if (charInfo.TextureTilingX != 0.0f)
						{
							++numGraphic;
						}
					
						advance += fontInfo.GetKerningAdjustment(prevId, id);
						advance += charInfo.Advance + fontStyle.m_CharacterSpacing;
						prevId   = id;
						
					} else {
						
						// Characters missing from the font do not update prevId, so kerning then
						// spans across them.
						advance += HandleNonPrintingCharacter(id);
					}
				}
				width = advance;
			}
			
			lineInfo.numGraphic 	= numGraphic;
			lineInfo.advance 		= advance;
			lineInfo.width 			= width;
			
		}
		
		public static float PackEffects(float glowWidth, float glowFeather, float thickness, float outlineWidth)
		{
			// Each value is scaled by 100 and capped to a 6-bit field, e.g. glow width 0.3 becomes
			// 30; values above 0.63 all pack as 63.
			int glowWidthClamped       = System.Math.Min(Mathf.FloorToInt(glowWidth * 100.0f), 63);
			int glowFeatherClamped     = System.Math.Min(Mathf.FloorToInt(glowFeather * 100.0f), 63);
			// Weight is offset by 0.45 and held to 0 to 31 in a 5-bit field, e.g. 0.5 gives 5;
			// weights at or below 0.45 all pack as 0.
			int thicknessClamped       = System.Math.Max(0, System.Math.Min(31, Mathf.FloorToInt((thickness - 0.45f) * 100.0f)));
			int outlineClamped         = System.Math.Min(Mathf.FloorToInt(outlineWidth * 100.0f), 63);
			// Layout is weight at bit 18, outline at 12, glow width at 6, glow feather at 0. The
			// result fits in 23 bits, so the float holds it exactly.
			int effectFlag             = (thicknessClamped << 18) | (outlineClamped << 12) | (glowWidthClamped << 6) | (glowFeatherClamped << 0);
			return effectFlag;
		}
		
		private static float PackGradientCoords(float u, float v)
		{
		    // Each coordinate becomes an integer step of 1/1024, e.g. u = 0.5 gives 1536. Values
		    // outside [-1, 1] leave their range and spill into the other component.
		    float uu                   = Mathf.Floor((u + 1.0f) * 1024.0f); // [ -1, 1 ] to [ 0, 2048 ]
		    float vv                   = Mathf.Floor((v + 1.0f) * 1024.0f); // [ -1, 1 ] to [ 0, 2048 ]
		    // v is stored above u by a factor of 4096, e.g. u = 0, v = 0 gives 1024 + 4096*1024 =
		    // 4195328, which a float still holds exactly.
		    float uv                   = uu + 4096.0f * vv;
			return uv;
		}
		
		/// <summary>
		/// Appends four vertices per drawable glyph to vbo, in the order TL, TR, BR, BL.
		/// RebuildEffects, Recolor and DrawDebugMesh rely on that grouping of four.
		/// </summary>
		public static void BuildToSimple(FontInfo fontInfo, Substring ss, MelnoliaTextStyle fontStyle, float xPos, float yPos, Rect rect, Color32 textColor, ref List<UIVertex> vbo)
		{
			int numGraphic = 0;
			ushort prevId   = 0;
			float charSize = fontStyle.m_CharacterSize;
			float baseLine = yPos;
			float topLine = baseLine + charSize;
			float skew = fontStyle.m_Skew*charSize;
			float skewCoefficient = fontStyle.m_Skew;
			// A rect with zero width or height gives an infinite coefficient here, which then
			// reaches the container gradient coordinates.
			float rectWidthInv = 1.0f/rect.width;
			var v = vbo;
			UIVertex tempVertex = UIVertex.simpleVert;

			float effect = PackEffects(fontStyle.m_GlowWidth, fontStyle.m_GlowFeather, fontStyle.m_Weight, fontStyle.m_OutlineWidth);

			// optional properties
			// if you are using a fixed char size thats determined in the BP, set the scalar to (1/fontSize)
			float verticalCoefficient;
			switch (fontStyle.m_VerticalGradientTiling)
			{
			case EVerticalGradientTiling.container:
				verticalCoefficient = 1.0f/rect.height;
				break;
			case EVerticalGradientTiling.line:
			default:
				verticalCoefficient = 1.0f/charSize;
				break;
			}
			
			for(int i = 0; i < ss.length; ++i)
			{
				// this should definitely be cleaned up and streamlined
				ushort id;

				id = GetTransformedCharID(fontStyle.m_Transform, ss[i]);
				var charInfo = fontInfo.GetCharInfo(id);
				
				if (charInfo == null)
				{
					// if char not found, we just advance by the default whitespace
					xPos += charSize * HandleNonPrintingCharacter(id);
					continue;
				}
				
				// update the kerning adjustment
				xPos += charSize * fontInfo.GetKerningAdjustment(prevId, id);
		
				// create the texture data
				if (charInfo.TextureTilingX != 0.0f)
				{
					var vertBL = new Vector3(xPos + charInfo.BearingX * charSize - charInfo.Border * charSize,
											 topLine - charInfo.OffsetY * charSize + charInfo.Border * charSize,
											 0.0f);
							
					var vertBR = new Vector3(vertBL.x + charInfo.Width * charSize,
											 vertBL.y,
											 0.0f);
							
					var vertTL = new Vector3(vertBL.x,
											 vertBL.y - charInfo.Height * charSize,
											 0);
								
					var vertTR = new Vector3(vertBL.x + charInfo.Width * charSize,
											 vertTL.y,
											 0);
					
					float uvLeft = charInfo.TextureOffsetX;
					float uvRight = charInfo.TextureOffsetX + charInfo.TextureTilingX;
					float uvBottom = charInfo.TextureOffsetY;
					float uvTop = charInfo.TextureOffsetY + charInfo.TextureTilingY;
					
					float gradientLeft,gradientRight,gradientTop,gradientBottom;

					switch (fontStyle.m_HorizontalGradientTiling)
					{
					case EHorizontalGradientTiling.character:
						// 0 being the start of glyph, 1 the end of the glyph
						gradientLeft = charInfo.BearingX - charInfo.Border*0.5f;
						gradientRight = gradientLeft + charInfo.Width;
						break;
					case EHorizontalGradientTiling.container:
						// 0 being the left side of the rect we are rendering to, and 1 the right
						gradientLeft = (vertBL.x - rect.xMin) * rectWidthInv;
						gradientRight = (vertBR.x - rect.xMin) * rectWidthInv;
						break;
					case EHorizontalGradientTiling.quad:
					default:
						// 0 being the left side of the quad, and 1 the right side of the quad
						// the quad is the glyph + outline
						gradientLeft = -charInfo.Border * 0.5f;
						gradientRight = 1.0f + charInfo.Border * 0.5f;
						break;
					}
					
					// texture coordinates for gradients
					switch (fontStyle.m_VerticalGradientTiling)
					{
					case EVerticalGradientTiling.container:
						// 0 being the bottom of the rect we are rendering to, and 1 the top
						gradientBottom = (vertTL.y - rect.yMin) * verticalCoefficient;
						gradientTop = (vertBL.y - rect.yMin) * verticalCoefficient;
						break;
					case EVerticalGradientTiling.line:
					default:
						// 0 being the bottom of the text line, and 1 being the top
						gradientBottom = 1.0f - (charInfo.OffsetY + charInfo.Height) + charInfo.Border;
						gradientTop = 1.0f - (charInfo.OffsetY) + charInfo.Border;
						break;
					case EVerticalGradientTiling.quad:
						// 0 being the bottom of the quad, and 1 the top of the quad
						// the quad is the glyph + outline
						gradientBottom = -charInfo.Border * 0.5f;
						gradientTop = 1.0f + charInfo.Border * 0.5f;
						break;
					}

					// set color
					tempVertex.normal = Vector3.back;
					tempVertex.color = textColor;
					
					// TL
					tempVertex.position = new Vector3(vertTL.x + skew, vertBL.y, 0.0f);
					tempVertex.uv0      = new Vector2(uvLeft, uvTop);
					tempVertex.uv1.x    = effect;
					tempVertex.uv1.y    = PackGradientCoords(gradientLeft + skewCoefficient, gradientTop);
							
					v.Add(tempVertex);
					
					// TR
					tempVertex.position = new Vector3(vertTR.x + skew, vertBR.y, 0.0f);
					tempVertex.uv0      = new Vector2(uvRight, uvTop);
					tempVertex.uv1.x    = effect;
					tempVertex.uv1.y    = PackGradientCoords(gradientRight + skewCoefficient, gradientTop);
					
					v.Add(tempVertex);
					
					// BR
					tempVertex.position = new Vector3(vertBR.x, vertTR.y, 0.0f);
					tempVertex.uv0      = new Vector2(uvRight, uvBottom);
					tempVertex.uv1.x    = effect;
					tempVertex.uv1.y    = PackGradientCoords(gradientRight, gradientBottom);
					
					v.Add(tempVertex);
					
					// BL
					tempVertex.position = new Vector3(vertBL.x, vertTL.y, 0.0f);
					tempVertex.uv0      = new Vector2(uvLeft, uvBottom);
					tempVertex.uv1.x    = effect;
					tempVertex.uv1.y    = PackGradientCoords(gradientLeft, gradientBottom);
							
					v.Add(tempVertex);

					numGraphic++;
				}
				
				
				// internalize char for kerning
				prevId = id;
				// Advance and kerning are in units of character size, so they are scaled here just
				// as in PrecomputeSimple, which keeps measured and drawn widths in step.
				xPos += (charInfo.Advance + fontStyle.m_CharacterSpacing)* charSize;
			}
			
			
		}

		// This method is a huge, boilerplate, hopefully faster version of BuildToSimple
		public static void BuildPackedUIVData(FontInfo fontInfo, Substring ss, MelnoliaTextStyle fontStyle, float xPos, float yPos, Rect rect, ref PackedUIVData[] dataArray)
		{
			ushort prevId   = 0;
			float charSize = fontStyle.m_CharacterSize;
			float baseLine = yPos;
			float topLine = baseLine + charSize;
			float skew = fontStyle.m_Skew*charSize;
			float skewCoefficient = fontStyle.m_Skew;
			float rectWidthInv = 1.0f/rect.width;

			float effect = PackEffects(fontStyle.m_GlowWidth, fontStyle.m_GlowFeather, fontStyle.m_Weight, fontStyle.m_OutlineWidth);

			// optional properties
			// if you are using a fixed char size thats determined in the BP, set the scalar to (1/fontSize)
			float verticalCoefficient;
			switch (fontStyle.m_VerticalGradientTiling)
			{
			case EVerticalGradientTiling.container:
				verticalCoefficient = 1.0f/rect.height;
				break;
			case EVerticalGradientTiling.line:
			default:
				verticalCoefficient = 1.0f/charSize;
				break;
			}

			for(int i = 0; i < ss.length; ++i)
			{
				// this should definitely be cleaned up and streamlined
				ushort id;

				id = GetTransformedCharID(fontStyle.m_Transform, ss[i]);
				var charInfo = fontInfo.GetCharInfo(id);

				if (charInfo == null)
				{
					// if char not found, we just advance by the default whitespace
					xPos += charSize * HandleNonPrintingCharacter(id);
					continue;
				}

				// update the kerning adjustment
				xPos += charSize * fontInfo.GetKerningAdjustment(prevId, id);

				// create the texture data
				if (charInfo.TextureTilingX != 0.0f)
				{
					float vertBLx = xPos + charInfo.BearingX * charSize - charInfo.Border * charSize;
					float vertBLy = topLine - charInfo.OffsetY * charSize + charInfo.Border * charSize;

					float vertBRx = vertBLx + charInfo.Width * charSize;

					float vertTLy = vertBLy - charInfo.Height * charSize;

					float gradientLeft,gradientTop;
					float gradientRight;
					float gradientBottom;

					switch (fontStyle.m_HorizontalGradientTiling)
					{
					case EHorizontalGradientTiling.character:
						// 0 being the start of glyph, 1 the end of the glyph
						gradientLeft = charInfo.BearingX - charInfo.Border*0.5f;
						gradientRight = gradientLeft + charInfo.Width;
						break;
					case EHorizontalGradientTiling.container:
						// 0 being the left side of the rect we are rendering to, and 1 the right
						gradientLeft = (vertBLx - rect.xMin) * rectWidthInv;
						gradientRight = (vertBRx - rect.xMin) * rectWidthInv;
						break;
					case EHorizontalGradientTiling.quad:
					default:
						// 0 being the left side of the quad, and 1 the right side of the quad
						// the quad is the glyph + outline
						gradientLeft = -charInfo.Border * 0.5f;
						gradientRight = 1.0f + charInfo.Border * 0.5f;
						break;
					}

					// texture coordinates for gradients
					switch (fontStyle.m_VerticalGradientTiling)
					{
					case EVerticalGradientTiling.container:
						// 0 being the bottom of the rect we are rendering to, and 1 the top
						gradientBottom = (vertTLy - rect.yMin) * verticalCoefficient;
						gradientTop = (vertBLy - rect.yMin) * verticalCoefficient;
						break;
					case EVerticalGradientTiling.line:
					default:
						// 0 being the bottom of the text line, and 1 being the top
						gradientBottom = 1.0f - (charInfo.OffsetY + charInfo.Height) + charInfo.Border;
						gradientTop = 1.0f - (charInfo.OffsetY) + charInfo.Border;
						break;
					case EVerticalGradientTiling.quad:
						// 0 being the bottom of the quad, and 1 the top of the quad
						// the quad is the glyph + outline
						gradientBottom = -charInfo.Border * 0.5f;
						gradientTop = 1.0f + charInfo.Border * 0.5f;
						break;
					}

					// The Data
					dataArray[i].m_PositionMin.x = vertBLx;
					dataArray[i].m_PositionMax.x = vertBRx;
					dataArray[i].m_PositionMin.y = vertTLy;
					dataArray[i].m_PositionMax.y = vertBLy;
					dataArray[i].m_SkewAmount = skew;
					dataArray[i].m_UV0Min.x = charInfo.TextureOffsetX;
					dataArray[i].m_UV0Min.y = charInfo.TextureOffsetY;
					dataArray[i].m_UV0Max.x = charInfo.TextureOffsetX + charInfo.TextureTilingX;
					dataArray[i].m_UV0Max.y = charInfo.TextureOffsetY + charInfo.TextureTilingY;
					dataArray[i].m_UV1x = effect;
					dataArray[i].m_UV1y0    = PackGradientCoords(gradientLeft + skewCoefficient, gradientTop);
					dataArray[i].m_UV1y1    = PackGradientCoords(gradientRight + skewCoefficient, gradientTop);
					dataArray[i].m_UV1y2    = PackGradientCoords(gradientRight, gradientBottom);
					dataArray[i].m_UV1y3    = PackGradientCoords(gradientLeft, gradientBottom);

				}

				// internalize char for kerning
				prevId = id;
				xPos += (charInfo.Advance + fontStyle.m_CharacterSpacing)* charSize;
			}
		}

		public struct PackedUIVData
		{
			public Vector2 m_PositionMin;
			public Vector2 m_PositionMax;

			public Vector2 m_UV0Min;
			public Vector2 m_UV0Max;

			public float m_UV1x;
			public float m_UV1y0;
			public float m_UV1y1;
			public float m_UV1y2;
			public float m_UV1y3;

			public float m_SkewAmount;
		}
	}
}
