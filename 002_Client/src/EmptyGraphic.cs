/*
 * A Graphic that overrides every geometry, material and mesh-population hook with an empty body,
 * so it draws nothing yet still exists as a Graphic on its RectTransform, for example as a UI
 * raycast target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class EmptyGraphic : Graphic
{
    public EmptyGraphic()
    {
    }
    protected override void UpdateGeometry()
    {
    }
    protected override void UpdateMaterial()
    {

    }
    [Obsolete("Use OnPopulateMesh instead.", true)]
    protected override void OnFillVBO(List<UIVertex> vbo)
    {
    }
    [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
    protected override void OnPopulateMesh(Mesh m)
    {
    }
    protected override void OnPopulateMesh(VertexHelper vh)
    {
    }
}
