/*
 * Handles the notice bar's buttons: one opens the customer-service chat page in the browser, and
 * the other two open the notice-content screen set to likes or comments.
 */
using UnityEngine;

//通知栏界面
public class NoticCanvasController : MonoBehaviour
{
    public void OnClickServiceBtn()
    {//点击客服按钮
        Application.OpenURL("http://p.qiao.baidu.com/cps/chat?siteId=YOUR_SITE_ID&userId=YOUR_USER_ID");
    }

    //赞按钮
    public void OnClickPraiseBtn()
    {
        GameObject ge = UIManager.Instance.OpenUI(GlobalConstant.UIName.NoticeContentCanvas);//开启赞界面
        NoticeConentController ins = ge.GetComponent<NoticeConentController>();
        // InitView runs right after OpenUI, so the type is set before that screen's Start sends
        // its first request.
        ins.InitView(NoticeType.Praise);
    }

    //评论按钮
    public void OnClickCommentBtn()
    {
        GameObject ge = UIManager.Instance.OpenUI(GlobalConstant.UIName.NoticeContentCanvas);//开启评论界面
        NoticeConentController ins = ge.GetComponent<NoticeConentController>();
        ins.InitView(NoticeType.Comment);
    }
}
