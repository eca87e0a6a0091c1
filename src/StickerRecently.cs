/*
 * Holds the recently used stickers as a serializable list of up to ten entries, with no duplicate
 * name ids. New entries are appended at the end, so index 0 is always the oldest.
 */
using System.Collections.Generic;

[System.Serializable]
public class StickerRecently
{
	public string stickerNameId;
	public int stickerPosicion;
	public StickerCateg stickerCateg;

	public StickerRecently(string stickerNameId, int stickerPosicion, StickerCateg stickerCateg)
	{
		this.stickerNameId = stickerNameId;
		this.stickerPosicion = stickerPosicion;
		this.stickerCateg = stickerCateg;
	}
}

[System.Serializable]
public class StickerRecentlyList
{
	public List<StickerRecently> stickersList = new List<StickerRecently>();

	/**
	 * appends the value unless it is already listed; keeps at most 10, dropping the oldest.
	 */
	public void Add(StickerRecently aValue)
	{
		// Duplicates are judged by stickerNameId alone; a null value is ignored.
		if (aValue != null && !IsStickerInList(aValue.stickerNameId))
		{
			if (stickersList.Count < 10)
			{
				stickersList.Add(aValue);
			}
			else
			{
				// With ten entries, the oldest goes before the new one is added, so the count
				// stays at ten.
				stickersList.RemoveAt(0);
				stickersList.Add(aValue);
			}
		}
	}

	public void Remove(string nameId)
	{
		// Removes only the first match. The break is needed because changing the list during
		// foreach throws on the next step.
		foreach(StickerRecently st in stickersList)
		{
			if(st.stickerNameId == nameId)
			{
				stickersList.Remove(st);
				break;
			}
		}
	}

	private bool IsStickerInList(string nameId)
	{
		bool isSticker = false;
		// Linear scan, at most ten entries.
		foreach(StickerRecently st in stickersList)
		{
			if(st.stickerNameId == nameId)
			{
				isSticker = true;
				break;
			}
		}
		return isSticker;
}
}
