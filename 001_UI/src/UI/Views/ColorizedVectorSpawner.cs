using System.Collections.Generic;
using SVGImporter;
using SVGImporter.Rendering;
using UnityEngine;
using System.Linq;

namespace UI.Views
{
    public static class ColorizedVectorSpawner
    {
        private static List<SVGRenderer> s_RendererCache = new List<SVGRenderer>(); 

        /// <summary>
        /// Can currently spawn objects. 
        /// </summary>
        public static GameObject Spawn(GameObject source, float hueShift, float saturationShift)
        {
            if (source != null)
            {
                // Spawn copy. 
                var clone = GameObject.Instantiate(source);
                // The clone is kept out of scene saves and builds.
                clone.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;

                // With both shifts at 0 the clone shares the source's assets unchanged.
                if (hueShift != 0f || saturationShift != 0f)
                {
                    // Hue is given in degrees and turned into sixths of the wheel: 60 degrees
                    // becomes 1.0, the range the hue math uses. Saturation is given in percent, so
                    // 25 becomes 0.25.
                    float adjustedHueShift = hueShift / 60f;
                    float adjustedSaturation = saturationShift * 0.01f; 

    	            // Go through all renderers and buildup extra materials it seems. Sucks. 
                	clone.GetComponentsInChildren(true, s_RendererCache);
                    int rendererCount = s_RendererCache.Count; 
    	        	for (int i = 0; i < rendererCount; ++i)
    	        	{
                        var r = s_RendererCache[i];
    	        		// Renderers tagged NoColorize keep the shared, unshifted asset.
    	        		if (r.CompareTag("NoColorize"))
    	        		{
    	        			continue;
    	        		}

    	                var graphic = r.vectorGraphics;
    	                // The vector asset is copied so that shifting its gradients does not
    	                // change the source asset or other instances. Like the clone it is kept out
    	                // of saves, but not flagged DontUnloadUnusedAsset (part of DontSave), so the
    	                // engine's unused-asset unload frees it once its clone is destroyed.
    	                var newAsset = GameObject.Instantiate(graphic);
    	                newAsset.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;

    	                foreach (var gradient in newAsset.sharedGradients)
    	                {
                            // Iterate through all color keys in a given gradient. 
    	                	var colorKeys = gradient.colorKeys;
                            for (int j = 0, jLength = colorKeys.Length; j < jLength; ++j)
    	                	{
                                colorKeys[j].color = HslShift(colorKeys[j].color, adjustedHueShift, adjustedSaturation);
    	                	}

    	                	// The gradient hash is refreshed after editing the keys.
    	                	gradient.UpdateHash();
    	                }

    	                // A mesh-color shift hook is set while the new asset is assigned, then
    	                // cleared, so it only affects the mesh built during that assignment.
    	                r.OnPrepareForRendering = (inputMesh, force) =>
    	                {
    	                    var meshHueShifted = inputMesh.colors32;
    	                    HslShiftArray(meshHueShifted, adjustedHueShift, adjustedSaturation);
    	                    inputMesh.colors32 = meshHueShifted;
    	                };

    	                r.vectorGraphics = newAsset;
    	                r.OnPrepareForRendering = null;
    	            }

                    s_RendererCache.Clear();
                }

                return clone;
            }

            return null;
        }

        /// <summary>
        /// The colour is turned into hue, chroma and lightness, shifted, and turned back to RGB.
        /// Alpha is kept as is.
        /// </summary>
        private static Color HslShift(Color input, float hueShift, float saturationShift)
        {
            // Hue shifting alg from http://gamedev.stackexchange.com/questions/59797/glsl-shader-change-hue-saturation-brightness

            // (1) RGB to HCV
            float max = Mathf.Max(Mathf.Max(input.r, input.g), input.b);
            float min = Mathf.Min(Mathf.Min(input.r, input.g), input.b);
            float c = max - min;

            // (1.1) Black? Return black.
            if (c == 0)
            {
                return input;
            }

            // The rest of the calcs.
            float lightness = max + min;
            float maxChroma = 1f - Mathf.Abs(lightness - 1f);
            // Saturation is c / (1 - |2L - 1|), with the shift added and clamped to 0..1.
            float s = Mathf.Clamp01(c / maxChroma + saturationShift); 
            float hue;
            if (max == input.r)
            {
                hue = ((input.g - input.b) / c) % 6.0f;
            }
            else if (max == input.g)
            {
                hue = (input.b - input.r) / c + 2.0f;
            }
            else
            {
                hue = (input.r - input.g) / c + 4.0f;
            }

            // Shift now.
            hue += hueShift;
            // This wraps the hue into the range 0 to 6. For example, 6.5 becomes 0.5, and -0.5
            // becomes 5.5.
            hue = (hue % 6.0f) + (hue < 0 ? 6 : 0); 

            // (2) SHIFT. 
            float newChroma = maxChroma * s;
            float red = Mathf.Clamp01(Mathf.Abs(hue - 3f) - 1f) * newChroma;
            float green = Mathf.Clamp01(2f - Mathf.Abs(hue - 2f)) * newChroma;
            float blue = Mathf.Clamp01(2f - Mathf.Abs(hue - 4f)) * newChroma;
            float lightnessOffset = 0.5f * (lightness - newChroma); 

            return new Color(red + lightnessOffset, green + lightnessOffset, blue + lightnessOffset, input.a); 
    	}

        private static void HslShiftArray(Color32[] input, float hueShift, float saturationShift)
        {
            // Hue shifting alg from http://gamedev.stackexchange.com/questions/59797/glsl-shader-change-hue-saturation-brightness

            for (int i = 0, iLength = input.Length; i < iLength; ++i)
            {
                // Color32 converts to a 0..1 Color here and is turned back when written.
                Color cur = input[i];

                // (1) RGB to HCV
                float max = Mathf.Max(Mathf.Max(cur.r, cur.g), cur.b);
                float min = Mathf.Min(Mathf.Min(cur.r, cur.g), cur.b);
                float c = max - min;

                // (1.1) Black? Return black.
                // Yes, direct compare intentionally here. I want to ignore alpha if the RGB 
                // are black. 
                if (c != 0)
                {
                    // The rest of the calcs.
                    float lightness = max + min;
                    float maxChroma = 1f - Mathf.Abs(lightness - 1f);
                    float s = Mathf.Clamp01(c / maxChroma + saturationShift);

                    // Final lookup val.
                    float hue; 
                    if (max == cur.r)
                    {
                        hue = ((cur.g - cur.b) / c) % 6.0f;
                    }
                    else if (max == cur.g)
                    {
                        hue = (cur.b - cur.r) / c + 2.0f;
                    }
                    else
                    {
                        hue = (cur.r - cur.g) / c + 4.0f;
                    }

                    // Do the shift.
                    hue += hueShift;
                    hue = (hue % 6.0f) + (hue < 0 ? 6 : 0); 

                    // (2) SHIFT.
                    float newChroma = maxChroma * s;
                    float red = Mathf.Clamp01(Mathf.Abs(hue - 3f) - 1f) * newChroma;
                    float green = Mathf.Clamp01(2f - Mathf.Abs(hue - 2f)) * newChroma;
                    float blue = Mathf.Clamp01(2f - Mathf.Abs(hue - 4f)) * newChroma;
                    float lightnessOffset = 0.5f * (lightness - newChroma); 

                    input[i] = new Color(red + lightnessOffset, green + lightnessOffset, blue + lightnessOffset, cur.a);
                }
            }
        }
    }
}
