/*
 * Serializable manifest data. GameAssetBunldeManifest says which bundle holds each asset.
 * AssetBundleFieMainfest lists per-bundle versions; it can merge a packaged list with a downloaded
 * list, or compare itself with a server list to decide what to download. IsInpack is not
 * serialized, so it exists only on objects built in code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class GameAssetBunldeManifest
{
    public AssetBundleEnum[] AssetBundleEnums;
}

[SerializeField]
public class AssetBundleFieMainfest
{
    public AssetBundleVer[] AssetBundleVers;

    /// <summary>
    /// this is the packaged list. For each name only the first occurrence counts. Example: packaged
    /// ui v3 and downloaded ui v5 gives ui v5 with IsInpack false; equal versions keep IsInpack
    /// true. Names found only in outPackFileList are appended as not in pack unless ignoreExtra is
    /// true.
    /// </summary>
    public AssetBundleFieMainfest Merge(AssetBundleFieMainfest outPackFileList, bool ignoreExtra = false)
    {
        AssetBundleFieMainfest mainfest = new AssetBundleFieMainfest();
        List<AssetBundleVer> mergedVers = new List<AssetBundleVer>();
        List<string> seenNames = new List<string>();
        for (int i = 0; i < this.AssetBundleVers.Length; i++)
        {
            AssetBundleVer inPackItem = this.AssetBundleVers[i];
            if (!seenNames.Contains(inPackItem.Name))
            {
                seenNames.Add(inPackItem.Name);
            }
            else
            {
                continue;
            }
            AssetBundleVer outPackItem = outPackFileList.AssetBundleVers.FirstOrDefault<AssetBundleVer>(s => s.Name == inPackItem.Name);
            if (outPackItem != null)
            {
                mergedVers.Add(new AssetBundleVer { Name = inPackItem.Name, Ver = Mathf.Max(inPackItem.Ver, outPackItem.Ver), IsInpack = inPackItem.Ver >= outPackItem.Ver });
            }
            else
            {
                mergedVers.Add(new AssetBundleVer { Name = inPackItem.Name, Ver = inPackItem.Ver, IsInpack = true });
            }
        }
        if (!ignoreExtra)
        {
            for (int j = 0; j < outPackFileList.AssetBundleVers.Length; j++)
            {
                AssetBundleVer extraItem = outPackFileList.AssetBundleVers[j];
                if (!seenNames.Contains(extraItem.Name))
                {
                    seenNames.Add(extraItem.Name);
                }
                else
                {
                    continue;
                }
                mergedVers.Add(new AssetBundleVer { Name = extraItem.Name, Ver = extraItem.Ver, IsInpack = false });
            }
        }
        mainfest.AssetBundleVers = mergedVers.ToArray();
        return mainfest;
    }

    /// <summary>
    /// Returns the server bundles that are missing locally or have a higher server version. For
    /// every server bundle it also adds a load source to the out list. Example: local ui v3 in pack
    /// against server ui v3 gives no download and InPackLoader true; server v4 gives a download and
    /// false. Local-only bundles appear in neither list.
    /// </summary>
    public List<AssetBundleVer> FindExtraDownloader(AssetBundleFieMainfest serverFileList, out List<AssetBundleActive> m_allWhereResources)
    {
        m_allWhereResources = new List<AssetBundleActive>();
        List<AssetBundleVer> list = new List<AssetBundleVer>();
        for (int i = 0; i < serverFileList.AssetBundleVers.Length; i++)
        {
            AssetBundleVer temp = serverFileList.AssetBundleVers[i];
            AssetBundleVer item = this.AssetBundleVers.FirstOrDefault<AssetBundleVer>(s => s.Name == temp.Name);
            if (item == null)
            {
                list.Add(temp);
                m_allWhereResources.Add(new AssetBundleActive { Name = temp.Name, InPackLoader = false });
            }
            else if (temp.Ver > item.Ver)
            {
                list.Add(temp);
                m_allWhereResources.Add(new AssetBundleActive { Name = temp.Name, InPackLoader = false });
            }
            else
            {
                m_allWhereResources.Add(new AssetBundleActive { Name = temp.Name, InPackLoader = item.IsInpack });
            }
        }
        return list;
    }
}

[Serializable]
public class AssetBundleVer
{
    public string Name;
    public int Ver;
    [NonSerialized]
    public bool IsInpack;
}

[Serializable]
public class AssetBundleEnum
{
    /// <summary>
    /// Full asset name passed to AssetBundle.LoadAsset; RootWithOutExtension is the lookup key.
    /// </summary>
    public string Root;
    public string RootWithOutExtension;
    public string AssetBundleName;
    public string Name;
    public string Extension;

    /// <summary>
    /// The file name under the persistent AssetBundle folder, which is the bundle name plus
    /// ".bytes".
    /// </summary>
    public string AssetBundleNameWithExtension
    {
        get
        {
            return this.AssetBundleName + ".bytes";
        }
    }
}
