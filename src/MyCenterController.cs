using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Personal centre (MyCenterCanvas): shows the logged-in user's nickname, phone and head photo.
/// </summary>
public class MyCenterController : MonoBehaviour
{
    [SerializeField] private Text nameText;
    [SerializeField] private Text phoneText;
    [SerializeField] private RawImage headImg;

    private void Start()
    {
        SetUersName();
    }

    /// <summary>
    /// Refreshes the user's texts and photo, e.g. after login or after editing the profile.
    /// </summary>
    public void SetUersName()
    {
        if (LoginController.userServerLoginData == null)
        {
            return;
        }
        ServerUserData user = LoginController.userServerLoginData.result.user;
        nameText.text = user.nickname;
        phoneText.text = user.phone;
        // The cached head photo, or the default head when there is none.
        Texture head = Player.Instance.GetNativeFile(Player.Instance.HeadPath);
        headImg.texture = head != null ? head : Resources.Load<Texture>("Other/head");
    }
}
