using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Project asset lookup helpers.
/// </summary>
public static class AssetUtilities
{
    /// <summary>
    /// Finds assets by type in the project
    /// </summary>
    /// <typeparam name="T">The type to search for in the project</typeparam>
    /// <returns>A list of all assets found of that type.</returns>
    public static List<T> FindAssetsByType<T>() where T : Object {
        List<T> assets = new List<T>();
        // The project's assets are the ones in its Resources folder.
        assets.AddRange(Resources.LoadAll<T>(string.Empty));
        return assets;
    }
}
