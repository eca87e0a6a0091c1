using System;

/// <summary>
/// One delivery address kept on the device (Json/address.json). provinces indexes
/// AppLocalData.provinceList and city indexes cityDic[province]; index 0 is the "请选择" placeholder.
/// </summary>
[Serializable]
public class AddressData {
	public int id;
	public string addressName;
	public string addressPhone;
	public string address;
	public int provinces;
	public int city;
}
