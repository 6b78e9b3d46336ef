/*
 * Style asset holding every text setting the mesh code reads: size, spacing, alignment, wrapping,
 * case transform, skew, colour, effect strengths and gradient tiling. Its nested structs snapshot
 * groups of these settings and later compare them against a style. A mismatch shows which group
 * changed: effects only, gradient tiling, line height, or layout and wrapping.
 */
using System;
using UnityEngine;

namespace PrivoDex.TextMesh
{
    public class MelnoliaTextStyle : ScriptableObject 
    {
        public const int MaxCharacterSize = 255;

        /// <summary>
        /// Scale factor for every font-unit value: advance, kerning, bearings and glyph sizes are
        /// multiplied by it. With upper alignment, the top line's baseline sits this far below the
        /// rect top. The Range attribute bounds only the inspector slider.
        /// </summary>
        [Range(8, 72)]
        public int m_CharacterSize = 8;
        [Range(-0.9f, 4.0f)]
        public float m_CharacterSpacing = 0;
        [Range(0.25f,4.0f)]
        public float m_LineSpacing = 1;
		/// <summary>
		/// Multiplied by character size and added to the x of the two vertices on each quad's upper
		/// edge, and added unscaled to their gradient u. At size 20, 0.5 shifts the upper edge 10
		/// units right.
		/// </summary>
		[Range(-1.0f, 1.0f)]
		[Tooltip("Use to simulate italics. The default value is 0.5.\nNOTE: This is not real italics, this is a cheap imitation.")]
        public float m_Skew = 0;
        public TextAnchor m_Alignment = TextAnchor.UpperLeft;
        public HorizontalWrapMode m_WrapMode = HorizontalWrapMode.Wrap;
        public ETextTransform m_Transform = ETextTransform.none;
		public Color32 m_Color = Color.white;
		
		/// <summary>
		/// Helper.PackEffects packs this as floor((weight - 0.45) * 100) clamped to 0..31, so 0.25
		/// packs as 0 and 1.0 as 31.
		/// </summary>
		[Range(0.25f, 1.0f)]
		[Tooltip("Weight or boldness of the character. The default value is 0.5")]
		public float m_Weight = 0.5f;
        /// <summary>
        /// Outline, glow feather and glow width each pack as floor(value * 100) capped at 63, so
        /// 0.5 packs as 50 and 1.0 as 63.
        /// </summary>
        [Range(0.0f,1.0f)]
		public float m_OutlineWidth = 0.0f;
		
        [Range(0.0f,1.0f)]
		public float m_GlowFeather = 0.0f;
        [Range(0.0f,1.0f)]
		public float m_GlowWidth = 0.0f;
        [Range(0.0f,2.0f)]
		public float m_GlowDistance = 0.0f;
        [Range(0.0f,360.0f)]
		public float m_GlowAngle = 0.0f;
		
		public EHorizontalGradientTiling m_HorizontalGradientTiling = EHorizontalGradientTiling.quad;
		public EVerticalGradientTiling m_VerticalGradientTiling = EVerticalGradientTiling.line;

        /// <summary>
        /// Vertical step between the baselines of consecutive lines; spacing 1.5 at size 20 gives
        /// 30.
        /// </summary>
        public float lineHeight
        {
            get { return m_LineSpacing * m_CharacterSize; }
        }

        /// <summary>
        /// Snapshot of exactly the four inputs Helper.PackEffects combines into uv1.x, so equal
        /// values give the same packed effect.
        /// </summary>
        public struct EffectProperties
        {
            private float m_Weight;
            private float m_OutlineWidth;

            private float m_GlowWidth;
            private float m_GlowFeather;

            public EffectProperties(MelnoliaTextStyle source)
            {
                m_Weight = source.m_Weight;
                m_OutlineWidth = source.m_OutlineWidth;

                m_GlowWidth = source.m_GlowWidth;
                m_GlowFeather = source.m_GlowFeather;
            }

            public bool EqualsEffectOf(MelnoliaTextStyle style)
            {
                return m_Weight == style.m_Weight && m_OutlineWidth == style.m_OutlineWidth &&
                    m_GlowWidth == style.m_GlowWidth && m_GlowFeather == style.m_GlowFeather;
            }
        }
		
		/// <summary>
		/// Snapshot of the two settings that choose how each glyph's gradient coordinates in uv1.y
		/// are computed.
		/// </summary>
		public struct GradientTilingProperties
		{
			private EHorizontalGradientTiling m_HorizontalGradientTiling;
			private EVerticalGradientTiling m_VerticalGradientTiling;

			public GradientTilingProperties(MelnoliaTextStyle source)
			{
				m_HorizontalGradientTiling = source.m_HorizontalGradientTiling;
				m_VerticalGradientTiling = source.m_VerticalGradientTiling;
			}

			public bool EqualsGradientTilingOf(MelnoliaTextStyle style)
			{
				return m_HorizontalGradientTiling == style.m_HorizontalGradientTiling && m_VerticalGradientTiling == style.m_VerticalGradientTiling;
			}
		}
		
        public struct LayoutProperties
        {
            private int m_CharacterSize;

            private float m_CharacterSpacing;
            private float m_LineSpacing;
            private TextAnchor m_Alignment;
            private HorizontalWrapMode m_WrapMode;
            private ETextTransform m_TextTransform;
            private float m_Skew;

            public LayoutProperties(MelnoliaTextStyle source)
            {
                m_CharacterSize = source.m_CharacterSize;
                m_CharacterSpacing = source.m_CharacterSpacing;
                m_LineSpacing = source.m_LineSpacing;
                m_Alignment = source.m_Alignment;
                m_WrapMode = source.m_WrapMode;
                m_TextTransform = source.m_Transform;
                m_Skew = source.m_Skew;
            }

            public bool EqualsLayoutOf(MelnoliaTextStyle style)
            {
                return m_CharacterSize == style.m_CharacterSize &&
                    m_CharacterSpacing == style.m_CharacterSpacing &&
                    m_LineSpacing == style.m_LineSpacing &&
                    m_Alignment == style.m_Alignment &&
                    m_WrapMode == style.m_WrapMode &&
                    m_TextTransform == style.m_Transform &&
                    m_Skew == style.m_Skew;
            }

            /// <summary>
            /// Leaves out line spacing and alignment, which only position lines and do not enter
            /// the width Helper.PrecomputeSimple measures.
            /// </summary>
            public bool EqualsWrappingOf(MelnoliaTextStyle style)
            {
                return m_CharacterSize == style.m_CharacterSize &&
                    m_CharacterSpacing == style.m_CharacterSpacing &&
                    m_WrapMode == style.m_WrapMode &&
                    m_TextTransform == style.m_Transform &&
                    m_Skew == style.m_Skew;
            }

            /// <summary>
            /// Compares just the two factors of lineHeight.
            /// </summary>
            public bool EqualsLineHeightOf(MelnoliaTextStyle style)
            {
                return m_CharacterSize == style.m_CharacterSize &&
                    m_LineSpacing == style.m_LineSpacing;
            }
        }
    }


}
