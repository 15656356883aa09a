/*
 * Packaged manifest asset holding its version, asset-to-bundle entries and per-bundle versions.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[CreateAssetMenu]
public class AssetBundleEntry : ScriptableObject
{
    public int Ver;
    public AssetBundleEnum[] AssetBundleEnums;
    public AssetBundleVer[] AssetBundleVers;
}
