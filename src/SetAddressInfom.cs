/*
 * Shows one saved address and lets the user mark it as default, delete it or pick it. The default
 * is kept as an address id in PlayerPrefs under addressID; SetInfo compares against it, and the
 * toggle writes it when turned on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class SetAddressInfom : MonoBehaviour
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text phoneText;
    [SerializeField]
    private Text addressText;
    [SerializeField]
    private Toggle DefaultToggle;
    private int id;  
    
    private void Start()
    {
        DefaultToggle.onValueChanged.AddListener((isOn)=> {
            if (isOn)
            {
                SetDefaultAddress();
            }

        });
    }

    public void SetInfo(int addressId)
    {
        id = addressId;
        AddressData data = AppLocalData.addressInfoDic[addressId];
        // Turning the toggle off never clears the stored default; only another address turning on
        // replaces it.
        DefaultToggle.isOn = PlayerPrefs.GetInt("addressID") == addressId;
        nameText.text = data.addressName;
        phoneText.text = data.addressPhone;
        // provinces indexes provinceList, and the resulting province name keys cityDic, whose list
        // is indexed by city.
        string strProvince = AppLocalData.provinceList[data.provinces];
        string strCity = AppLocalData.cityDic[strProvince][data.city];
        addressText.text = strProvince + strCity + data.address;
    }

    /// <summary>
    /// 设置默认地址
    /// </summary>
    private void SetDefaultAddress()
    {
        AddressData data = AppLocalData.addressInfoDic[id];
        if (data == null)
            return;
        PlayerPrefs.SetInt("addressID",id);
    }
        

    /// <summary>
    /// 删除节点
    /// </summary>
    public void OnClickDeleteBtn()
    {
        // The removal is saved before the row is destroyed. An id no longer in the dictionary
        // leaves the row in place.
        if (AppLocalData.addressInfoDic.ContainsKey(id))
        {
            AppLocalData.addressInfoDic.Remove(id);
            AppLocalData.SaveAddressInfomation();
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// 选择当前地址
    /// </summary>
    public void OnClickSelectBtn()
    {
        // Announces this address id to listeners and closes the address editor.
        ObserverNotificationCenter.Instance.PostNotify("SetDefaultAddress", id);
        UIManager.Instance.CloseUI(GlobalConstant.UIName.EditAddressUI);
    }
}
