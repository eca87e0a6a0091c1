using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The "最近" (recent) sticker lists, one per sticker position, kept in
/// persistentDataPath/recentlyStickers.json as a single list of all entries.
/// </summary>
public static class SaveLoadRecentlyStickers
{
    public static IDictionary<int, StickerRecentlyList> stickers = new Dictionary<int, StickerRecentlyList>();
    // Save and Remove load the file first, so they never write over lists not read yet.
    private static bool isLoaded;

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "recentlyStickers.json"); }
    }

    public static void Load()
    {
        isLoaded = true;
        stickers.Clear();
        if (!File.Exists(FilePath))
        {
            return;
        }
        StickerRecentlyList all = new StickerRecentlyList();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(FilePath), all);
        foreach (StickerRecently s in all.stickersList)
        {
            GetList(s.stickerPosicion).stickersList.Add(s);
        }
    }

    /// <summary>
    /// Adds to the list of its position (at most 10, no duplicates) and saves.
    /// </summary>
    public static void Save(StickerRecently s)
    {
        if (!isLoaded)
        {
            Load();
        }
        GetList(s.stickerPosicion).Add(s);
        Write();
    }

    /// <summary>
    /// Drops a deleted sticker from every position's list and saves.
    /// </summary>
    public static void Remove(string stickerNameId)
    {
        if (!isLoaded)
        {
            Load();
        }
        foreach (StickerRecentlyList list in stickers.Values)
        {
            list.Remove(stickerNameId);
        }
        Write();
    }

    private static StickerRecentlyList GetList(int position)
    {
        StickerRecentlyList list;
        if (!stickers.TryGetValue(position, out list))
        {
            list = new StickerRecentlyList();
            stickers.Add(position, list);
        }
        return list;
    }

    private static void Write()
    {
        StickerRecentlyList all = new StickerRecentlyList();
        foreach (StickerRecentlyList list in stickers.Values)
        {
            all.stickersList.AddRange(list.stickersList);
        }
        File.WriteAllText(FilePath, JsonUtility.ToJson(all, true));
    }
}
