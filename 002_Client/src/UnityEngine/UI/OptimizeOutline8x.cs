/*
 * An outline effect built on OptimizeShadow. It adds eight copies of each glyph quad in the effect
 * color, shifted to the four corners and the four edge midpoints around it, then adds the original
 * quad last so that it draws on top.
 */
using System.Collections.Generic;
using UnityEngine;


namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/OptimizeOutline8x", 15)]
    public class OptimizeOutline8x : OptimizeShadow
    {
        public override void ModifyVertices(List<UIVertex> verts, VertexHelper vh)
        {
            Text tt = GetComponent<Text>();
            float realX = 1;
            if (tt != null && tt.resizeTextForBestFit)
            {
                // With best fit on, the distance shrinks with the fitted size: size 15 with max
                // size 31 gives 15 / 30 = 0.5.
                realX = (float)tt.cachedTextGenerator.fontSizeUsedForBestFit / (tt.resizeTextMaxSize - 1);
            }

            float r = EffectDistance.x * realX;
            float b = EffectDistance.y * realX;

            var start = 0;
            var end = verts.Count;

            ApplyShadow(verts, vh, false, EffectColor, start, end, r, b);
            ApplyShadow(verts, vh, false, EffectColor, start, end, r, -b);
            ApplyShadow(verts, vh, false, EffectColor, start, end, -r, b);
            ApplyShadow(verts, vh, false, EffectColor, start, end, -r, -b);
            ApplyShadow(verts, vh, false, EffectColor, start, end, r, 0);
            ApplyShadow(verts, vh, false, EffectColor, start, end, -r, 0);
            ApplyShadow(verts, vh, false, EffectColor, start, end, 0, b);
            ApplyShadow(verts, vh, false, EffectColor, start, end, 0, -b);
            ApplyShadow(verts, vh, true, EffectColor, start, end, 0, 0);
        }
    }
}
