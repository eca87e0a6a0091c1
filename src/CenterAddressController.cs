/*
 * Edits the saved delivery addresses kept in AppLocalData. CreateAddressInfo builds one row per
 * address, and each row's button fills the edit panel through OpenEditAdrressUI. The region comes
 * from a two-level picker of toggles, provinces first and then that province's cities.
 * tempProvinceIndex holds the province being browsed until a city commits it to provinceIndex and
 * cityIndex. SaveAddress checks the fields, adds or overwrites the entry in addressInfoDic,
 * persists it and rebuilds the rows. Index 0 of the province list and of each city list counts as
 * nothing chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 收货地址控制器.
/// </summary>
public class CenterAddressController : MonoBehaviour {

    [SerializeField] private InputField nameFiled;

    [SerializeField] private InputField phoneFiled;

    [SerializeField] private InputField addressFiled;

    [SerializeField] private GameObject addressInfoPre;

    [SerializeField] private Transform addressInfoParent;

    [SerializeField] private GameObject editGame;

    [SerializeField] private Button provincesBtn;

    [SerializeField] private Button citybtn;

    [SerializeField] private GameObject CityInfoPre;

    [SerializeField] private Transform CityInfoParent;

    [SerializeField] private Text cityInfo;

    [SerializeField] private GameObject SelectCity;

    [SerializeField] private Toggle defaultToggle;

    private List<GameObject> addressInfoBtnList = new List<GameObject>();

    private List<GameObject> cityInfoList = new List<GameObject>();

    private bool isAddress;

    /// <summary>
    /// True when the panel is adding a new address, false when it edits the one in EditId.
    /// </summary>
    private bool isSave;

    private int EditId;

    /// <summary>
    /// Committed region, as indexes into AppLocalData.provinceList and that province's city list,
    /// where 0 means none chosen.
    /// </summary>
    private int provinceIndex;

    /// <summary>
    /// Province picked in the picker but not yet committed; it becomes provinceIndex only when a
    /// city other than entry 0 is chosen.
    /// </summary>
    private int tempProvinceIndex;

    private int cityIndex;

    // Use this for initialization
    void Start () {
        CreateAddressInfo();
    }

    /// <summary>
    /// “所在地区”的选择.
    /// </summary>
    void CreateCityInfo(List<string> list, int type)
    {
        // Every pooled toggle loses its listeners and is hidden first, so entries left from a
        // longer list stay hidden and no old callback fires.
        foreach (var item in cityInfoList)
        {
            item.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            item.SetActive(false);
        }

        for (int i = 0; i < list.Count; i++)
        {
            GameObject obj;
            if (i < cityInfoList.Count)
            {
                obj = cityInfoList[i];
            }
            else
            {
                obj = Instantiate(CityInfoPre);
                obj.transform.SetParent(CityInfoParent);
                obj.transform.localScale = Vector3.one;
                cityInfoList.Add(obj);
            }

            obj.name = i.ToString();
            obj.SetActive(true);
            // The label is the entry's third child.
            Text cityText = obj.transform.GetChild(2).GetComponent<Text>();
            cityText.text = list[i];

            Toggle toggle = obj.GetComponent<Toggle>();
            provincesBtn.GetComponentInChildren<Text>().text = AppLocalData.provinceList[tempProvinceIndex];
            if (type == 2)
            {
                // The city button shows the committed city only when the browsed province is the
                // committed one; otherwise it shows entry 0 of the new province.
                citybtn.GetComponentInChildren<Text>().text = AppLocalData.cityDic[AppLocalData.provinceList[tempProvinceIndex]][tempProvinceIndex == provinceIndex ? cityIndex : 0];
            }
            // Setting isOn here runs before the new listener is attached, so preselecting an item
            // does not trigger a selection.
            // A tentative province has no city chosen yet, so its placeholder entry is ticked.
            toggle.isOn = type == 1 ? i == tempProvinceIndex : i == (tempProvinceIndex == provinceIndex ? cityIndex : 0);
            toggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    // The entry's index is read back from its name, which was set to its position
                    // above.
                    int index = int.Parse(obj.name);
                    if (type == 1)
                    {
                        tempProvinceIndex = index;
                        Debug.LogError(index);
                        provincesBtn.GetComponentInChildren<Text>().text = AppLocalData.provinceList[tempProvinceIndex];

                        // Picking a province swaps the list to that province's cities at once;
                        // nothing is committed yet.
                        CreateCityInfo(AppLocalData.cityDic[AppLocalData.provinceList[tempProvinceIndex]], 2);
                    }
                    else if (type == 2)
                    {
                        citybtn.GetComponentInChildren<Text>().text = AppLocalData.cityDic[AppLocalData.provinceList[tempProvinceIndex]][index];
                        citySelectFinish(index);
                    }
                }
            });
        }
    }


    public void citySelectFinish(int index)
    {
        // Entry 0 of a city list counts as no selection, so choosing it commits nothing and leaves
        // the picker open.
        if (index == 0)
            return;
        cityIndex = index;
        provinceIndex = tempProvinceIndex;
        string province = AppLocalData.provinceList[tempProvinceIndex];
        cityInfo.text = string.Format("{0}  {1}", province, AppLocalData.cityDic[province][index]);
        SelectCity.SetActive(false);
    }

    public void OnClickCityInfoBtn()
    {
        if (provinceIndex == 0)
        {
            CreateCityInfo(AppLocalData.provinceList, 1);
        }
        else
        {
            // With a province committed, the picker opens directly on its cities.
            CreateCityInfo(AppLocalData.cityDic[AppLocalData.provinceList[provinceIndex]], 2);
        }
    }

    public void OnClickProvinceBtn()
    {
        CreateCityInfo(AppLocalData.provinceList, 1);
    }

    public void OnClickCityBtn()
    {
        CreateCityInfo(AppLocalData.cityDic[AppLocalData.provinceList[tempProvinceIndex]], 2);
    }

    public void cityDropdpwnValueChange(int index)
    {
        // Commits the same way as citySelectFinish, but accepts index 0 and leaves the picker
        // open.
        cityIndex = index;
        provinceIndex = tempProvinceIndex;
        string province = AppLocalData.provinceList[tempProvinceIndex];
        cityInfo.text = string.Format("{0}  {1}", province, AppLocalData.cityDic[province][index]);
    }

    public void SaveAddress()
    {
        // A province or city index of 0 counts as unfilled, so an address needs a real region to
        // be saved.
        if (nameFiled.text == string.Empty || phoneFiled.text == string.Empty || addressFiled.text == string.Empty || provinceIndex == 0 || cityIndex == 0)
        {
            UIManager.Instance.OpenTipsUI("请填写完地址信息！");
            return;
        }

        AddressData data = new AddressData();
        data.addressName = nameFiled.text;
        data.addressPhone = phoneFiled.text;
        data.address = addressFiled.text;
        data.provinces = provinceIndex;
        data.city = cityIndex;
        if (isSave)
        {
            int id;
            // A new address takes the lowest id from 0 upward that is not in addressInfoDic: with
            // ids 0, 1 and 3 taken, it gets 2.
            for (id = 0; id <= AppLocalData.addressInfoData.addresses.Count; id++)
            {
                if (!AppLocalData.addressInfoDic.ContainsKey(id))
                {
                    data.id = id;
                    break;
                }
            }
            AppLocalData.addressInfoDic.Add(data.id, data);
        }
        else
        {
            data.id = EditId;
            // An edit replaces the stored entry under the same id.
            AppLocalData.addressInfoDic[EditId] = data;
        }

        AppLocalData.SaveAddressInfomation();

        if (defaultToggle.isOn)
        {
            // The default address is kept as its id in PlayerPrefs; leaving the toggle off keeps
            // any earlier default.
            PlayerPrefs.SetInt("addressID", data.id);
        }

        // The rows are rebuilt after saving so the new or changed address shows.
        CreateAddressInfo();

        editGame.SetActive(false);
    }

    public void CreateAddressInfo()
    {

        // Old rows are hidden rather than destroyed and reused by position below; rows destroyed
        // by their delete button are dropped.
        addressInfoBtnList.RemoveAll(item => item == null);
        foreach (var item in addressInfoBtnList)
        {
            item.SetActive(false);
        }

        List<AddressData> list = AppLocalData.addressInfoData.addresses;
        for (int i = 0; i < list.Count; i++)
        {
            AddressData address = list[i];
            GameObject obj;
            if (i < addressInfoBtnList.Count)
            {
                obj = addressInfoBtnList[i];
            }
            else
            {
                obj = Instantiate(addressInfoPre);
                obj.transform.SetParent(addressInfoParent);
                obj.transform.localScale = Vector3.one;
                addressInfoBtnList.Add(obj);
            }

            obj.SetActive(true);
            // Each row gets its address id, and its edit button opens that id; the loop's own
            // address variable gives every listener its own address.
            SetAddressInfom infom = obj.GetComponent<SetAddressInfom>();
            infom.SetInfo(address.id);
            Button btn = obj.transform.GetChild(1).GetComponent<Button>();
            // The button is clicked through its second child. A reused row drops the listener of
            // the address it showed before.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                OpenEditAdrressUI(address.id);
            });
        }
    }

    public void OpenEditAdrressUI(int id, bool isAdd = false)
    {
        if (!isAdd)
        {
            AddressData data = AppLocalData.addressInfoDic[id];
            if (data != null)
            {
                nameFiled.text = data.addressName;
                phoneFiled.text = data.addressPhone;
                addressFiled.text = data.address;
                provinceIndex = data.provinces;
                // Both the committed and the browsed province are set, so the picker opens on the
                // saved province and city.
                tempProvinceIndex = data.provinces;
                cityIndex = data.city;
                string province = AppLocalData.provinceList[data.provinces];
                string city = AppLocalData.cityDic[province][data.city];
                cityInfo.text = province + "  " + city;
                EditId = id;
                // With isSave false, SaveAddress overwrites EditId instead of adding.
                isSave = false;
            }
        }
        else
        {
            nameFiled.text = string.Empty;
            phoneFiled.text = string.Empty;
            addressFiled.text = string.Empty;
            cityInfo.text = string.Empty;
            // A new address starts with no region, as its empty region text shows.
            provinceIndex = tempProvinceIndex = cityIndex = 0;
            isSave = true;
        }
        editGame.SetActive(true);
    }

    public void OnClickAddAddressUI()
    {
        // The id is ignored when adding.
        OpenEditAdrressUI(0, true);
    }

    public void OnClickCloseBtn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.EditAddressUI);
    }

    public void OnClickSaveBtn()
    {
        SaveAddress();
    }
}
