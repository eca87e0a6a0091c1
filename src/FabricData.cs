using System;
using System.Collections.Generic;

/// <summary>
/// Root of Json/fabricData.json: the last fabric catalogue received from the server
/// (Player keeps it here and saves it).
/// </summary>
[Serializable]
public class FabricData {
	public List<FabricInfoList> fabrics = new List<FabricInfoList>();
}
