/*
 * Lists like or comment notices for the current user, fetched five per page from the server and
 * added as rows. InitView sets the notice type and title; Start asks for page 0, and
 * ScrollViewValueChange asks for further pages when the list is scrolled to the bottom. CreateInfo
 * merges each page into noticesList by id and creates rows only for entries it did not hold.
 * isWait allows one page request at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

//消息界面
public class NoticeConentController : MonoBehaviour
{//赞和评论界面
    /// <summary>
    /// Count of distinct notices held, which is also the row count; divided by the page size of 5
    /// it gives the next page to ask for.
    /// </summary>
    private int Infoindex;//已展示通知列表的数量
    private int lastIndex;//上一次展示到的下标
    private bool isWait;
    private NoticeType notice;//当前界面是 赞/评论 界面
    [SerializeField] private Text titleText;//标题：赞或者评论
    [SerializeField] private GameObject showInfoPre;//通知信息的预制体  
    [SerializeField] private Transform showInfoParent;//通知信息的预制体的父物体
    [SerializeField] private ScrollRect scrollRect;//滑动界面条
    [SerializeField] private Text moreBtnText;
    private List<NoticeData> noticesList = new List<NoticeData>();//存储赞或者评论通知信息集的数组
    private bool hasNextPage = true;//是否还有下一页

    private void Start()
    {
        StartCoroutine(GetNoticeSysInfo(0));//请求赞或评论通知信息的服务
    }

    public void InitView(NoticeType noticeType)
    {
        notice = noticeType;
        string str = string.Empty;
        switch (notice)
        {
            case NoticeType.Praise:
                str = "赞";
                break;
            case NoticeType.Comment:
            case NoticeType.CommentComment:
                str = "评论";
                break;    
            default:
                break;
        }
        titleText.text = str;
    }

    public void ScrollViewValueChange(Vector2 pos)
    {
        if (scrollRect.verticalNormalizedPosition <= 0 && hasNextPage && !isWait)
        {
            isWait = true;
            // With 10 notices held this asks for page 3; isWait stays set until the response is
            // handled.
            StartCoroutine(GetNoticeSysInfo(Infoindex / 5+1));//滑动到底部时请求下一页通知信息
        }
    }

    private void CreateInfo(NoticeResultData data)
    {//创建通知信息组件显示
        hasNextPage = data.hasNextPage;
        Debug.LogError(data.hasNextPage);
        if (!hasNextPage)
        {//没有下一页
            moreBtnText.gameObject.SetActive(true);
            moreBtnText.text = "没有了";
        }
        //将当前请求到的通知信息加入到通知列表里
        foreach (var item in data.list)
        {
            // Entries whose id is already listed are skipped, so overlapping pages add no
            // duplicate rows; a page of 5 with 2 known ids adds 3 rows and moves Infoindex from 5
            // to 8.
            NoticeData ndata = noticesList.Find((d) => { return d.id == item.id;});//遍历赞或评论列表，看看有没有匹配相同的Id的，有就返回赞或者评论的通知信息
            if(ndata == null)
            {//赞或者评论通知信息列表为空 或者没有相同的Id 就保存赞或者评论的新的Id
                noticesList.Add(item);
            } 
        }
        lastIndex = Infoindex;//保存上一个通知信息的下标
        Infoindex = noticesList.Count;//获取当前通知信息的下标
        //创建新增的通知信息组件
        for (int i = lastIndex; i < Infoindex; i++)
        {
            GameObject go = Instantiate(showInfoPre);//创建预制体
            go.transform.SetParent(showInfoParent);
            go.transform.localScale = Vector3.one;
            // Puts the new row just before the container's previous last child, so that element
            // stays at the end.
            go.transform.SetSiblingIndex(showInfoParent.childCount - 2);//设置预制体的父物体的子物体下标
            go.SetActive(true);
            NoticeInfoController ins = go.GetComponent<NoticeInfoController>();
            ins.SetInfo(noticesList[i]);//通知信息赋值
        }
    }

    //赞和评论通知信息请求服务
    private IEnumerator GetNoticeSysInfo(int index)
    {
        WWWForm formData = new WWWForm();
        // A page size of 5 matches the divisor in ScrollViewValueChange.
        formData.AddField("pageSize", 5);
        formData.AddField("page", index);
        formData.AddField("token", LoginController.userServerLoginData.result.token);
        formData.AddField("userId", LoginController.userServerLoginData.result.user.id);
        formData.AddField("appType", 3);
        formData.AddField("type", (int)notice);

        UnityWebRequest webRequest = UnityWebRequest.Post(GlobalConstant.URL.NoticeSysList, formData);
        yield return webRequest.SendWebRequest();
        if (webRequest.isNetworkError || webRequest.isHttpError)
        {//网络错误或者http错误
            // The retry prompt reruns the same page; isWait stays set meanwhile, so scrolling
            // starts no second request.
            UIManager.Instance.OpenBtnTips("网络断开连接！", () => { StartCoroutine(GetNoticeSysInfo(index)); },false);
        }
        else if (webRequest.responseCode == 200)
        {//请求成功请求
            string dataJson = webRequest.downloadHandler.text;//获取服务器返回的结果
            Debug.LogError(dataJson);
            NoticeInfoData data = new NoticeInfoData();
            JsonUtility.FromJsonOverwrite(dataJson, data);//将结果转成对象
            if (data.status == 0)
            {//逻辑：0成功 -1登录失败或已过期 1无法请求
                CreateInfo(data.result);//创建通知信息
                // isWait is cleared one frame later, so scroll changes in the frame the rows are
                // added start no further request.
                yield return null;
                isWait = false;
            }
            else
            {
                // A refused page is reported and paging stays open for the next scroll.
                isWait = false;
                UIManager.Instance.OpenTipsUI(data.msg);
            }
        }
        webRequest.Dispose();
    }

    public void OnClickCloseBtn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.NoticeContentCanvas);
    }
}
