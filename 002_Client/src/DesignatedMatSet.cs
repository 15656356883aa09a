/*
 * Loads the Mat/Gray material from Resources once at construction and exposes it.
 */
using UnityEngine;

class DesignatedMatSet
{
    private Material m_grayMat;
    public DesignatedMatSet()
    {
        m_grayMat = Resources.Load<Material>("Mat/Gray");
    }

    public Material GrayMat { get { return m_grayMat; } }
}
