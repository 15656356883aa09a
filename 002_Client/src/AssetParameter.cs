/*
 * Counts how many loads a caller made from each bundle name. AssetBundleManager adds to the count
 * through Apply, and when this object is released the counts go back to
 * AssetBundleManager.UnloadAssetbundle before the dictionary is cleared.
 */
using GameCore;
using System.Collections.Generic;

public class AssetParameter : DisponseObj
{
    private Dictionary<string, int> m_assetBundleRef;
    private const int FirstRefCount = 1;

    public AssetParameter()
    {
        this.m_assetBundleRef = new Dictionary<string, int>();
    }

    public void Apply(string assetBundleName)
    {
        if (this.m_assetBundleRef.ContainsKey(assetBundleName))
        {
            this.m_assetBundleRef[assetBundleName]++;
        }
        else
        {
            this.m_assetBundleRef.Add(assetBundleName, 1);
        }
    }

    protected override void ManagedObjectRelease()
    {
        base.ManagedObjectRelease();
        // Must run before Clear, because UnloadAssetbundle iterates this dictionary.
        AssetBundleManager.UnloadAssetbundle(this);
        this.m_assetBundleRef.Clear();
    }

    public Dictionary<string, int> AssetBundleRef
    {
        get
        {
            return this.m_assetBundleRef;
        }
    }
}
