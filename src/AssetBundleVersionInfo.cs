using System;
using System.Collections.Generic;

/// <summary>
/// The remote version list read from the VersionUrl JSON.
/// </summary>
[Serializable]
public class AssetBundleVersionInfo
{
    public string name;
    public List<BundleVersion> VersionList = new List<BundleVersion>();

    [Serializable]
    public class BundleVersion
    {
        public string AssetBundleName;
        public int AssetBundleVersion;
        public string DownloadUrl;
        // Shown as is in the update prompt, e.g. "12MB".
        public string FileSize;
    }
}
