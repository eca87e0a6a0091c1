using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Texture and sprite caches keyed by the folder the caller names: a disk folder under
/// persistentDataPath or a Resources path. Inside a folder, textures are keyed by their name, the
/// file name without extension.
/// </summary>
public static class ResourcesHelper
{
    public static IDictionary<string, AppUserTextures> userTexturesList = new Dictionary<string, AppUserTextures>();
    public static IDictionary<string, AppSprites> spritesList = new Dictionary<string, AppSprites>();
    public static IDictionary<string, List<Sprite>> spriteList2 = new Dictionary<string, List<Sprite>>();

    // Picture files read from disk folders.
    private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

    /// <summary>
    /// Reads every picture of a disk folder into userTexturesList[diskFolder].
    /// </summary>
    public static void LoadAllUserTexture(string diskFolder)
    {
        GetFolder(diskFolder);
        string[] files = GetUserTexturesName(diskFolder);
        if (files == null)
        {
            return;
        }
        foreach (string file in files)
        {
            Texture2D t = new Texture2D(2, 2);
            t.LoadImage(File.ReadAllBytes(file));
            t.name = Path.GetFileNameWithoutExtension(file);
            AddUserTexture(diskFolder, t);
        }
    }

    /// <summary>
    /// Loads the textures of a Resources folder. The entry exists afterwards even when the folder
    /// is empty, since callers index it directly.
    /// </summary>
    public static void LoadAllResourseTexture(string resourcesPath)
    {
        AppUserTextures folder = GetFolder(resourcesPath);
        foreach (Texture2D t in Resources.LoadAll<Texture2D>(resourcesPath))
        {
            folder.textures[t.name] = t;
        }
    }

    public static void LoadAllResourcesTextureByPath(string resourcesPath)
    {
        LoadAllResourseTexture(resourcesPath);
    }

    /// <summary>
    /// Loads the sprites of a Resources folder into both spritesList (by name) and spriteList2 (in
    /// order); both entries exist afterwards.
    /// </summary>
    public static void LoadAllResourseSprite(string resourcesPath)
    {
        AppSprites sprites = new AppSprites();
        List<Sprite> list = new List<Sprite>();
        foreach (Sprite s in Resources.LoadAll<Sprite>(resourcesPath))
        {
            sprites.sprites[s.name] = s;
            list.Add(s);
        }
        spritesList[resourcesPath] = sprites;
        spriteList2[resourcesPath] = list;
    }

    /// <summary>
    /// The first cached texture of that name in any folder, or null.
    /// </summary>
    public static Texture2D GetUserTexture(string name)
    {
        foreach (AppUserTextures folder in userTexturesList.Values)
        {
            Texture2D t;
            if (folder.textures.TryGetValue(name, out t))
            {
                return t;
            }
        }
        return null;
    }

    public static Texture2D GetUserTexture(string folder, string name)
    {
        Texture2D t = null;
        if (userTexturesList.ContainsKey(folder))
        {
            userTexturesList[folder].textures.TryGetValue(name, out t);
        }
        return t;
    }

    /// <summary>
    /// A placeholder picture at the top of Resources (DefaultmodelStyle, DefaultDesign).
    /// </summary>
    public static Texture2D GetTexture(string resourceName)
    {
        return Resources.Load<Texture2D>(resourceName);
    }

    /// <summary>
    /// Adds or replaces t under t.name in the folder's cache.
    /// </summary>
    public static void AddUserTexture(string folder, Texture2D t)
    {
        GetFolder(folder).textures[t.name] = t;
    }

    /// <summary>
    /// Full paths of the pictures in a disk folder, sorted; null when the folder does not exist.
    /// </summary>
    public static string[] GetUserTexturesName(string diskFolder)
    {
        if (!Directory.Exists(diskFolder))
        {
            return null;
        }
        List<string> files = new List<string>();
        foreach (string file in Directory.GetFiles(diskFolder))
        {
            if (System.Array.IndexOf(imageExtensions, Path.GetExtension(file).ToLower()) >= 0)
            {
                files.Add(file);
            }
        }
        files.Sort(System.StringComparer.Ordinal);
        return files.ToArray();
    }

    public static void RemoveDesignSreenShot(string previewName)
    {
        RemoveUserTexture(AppLocalData.designPreviewSavePath, previewName);
    }

    /// <summary>
    /// Deletes the picture folder of a removed fabric category.
    /// </summary>
    public static void RemoveUserFolderTextures(string fname)
    {
        string folder = Path.Combine(AppLocalData.userTextureSavePath, fname);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        userTexturesList.Remove(folder);
    }

    /// <summary>
    /// Removes one fabric swatch; a Resources folder has no file and is only dropped from the cache.
    /// </summary>
    public static void RemoveTexture(string folder, string textureName)
    {
        RemoveUserTexture(folder, textureName);
    }

    /// <summary>
    /// Deletes folder/name.png and drops it from the cache.
    /// </summary>
    public static void RemoveUserTexture(string folder, string name)
    {
        string file = Path.Combine(folder, name + ".png");
        if (File.Exists(file))
        {
            File.Delete(file);
        }
        if (userTexturesList.ContainsKey(folder))
        {
            userTexturesList[folder].textures.Remove(name);
        }
    }

    private static AppUserTextures GetFolder(string folder)
    {
        AppUserTextures textures;
        if (!userTexturesList.TryGetValue(folder, out textures))
        {
            textures = new AppUserTextures();
            userTexturesList.Add(folder, textures);
        }
        return textures;
    }
}
