using System;
using System.Collections.Generic;

/// <summary>
/// Root of Json/address.json. The list is created here because SaveAddressInfomation clears it on
/// first launch, before anything is loaded.
/// </summary>
[Serializable]
public class AddressList {
	public List<AddressData> addresses = new List<AddressData>();
}
