/*
 * Runs a three-card carousel of outfit sprites: drag events tilt a card, and Update finishes the
 * swing and lays the cards out again. The three Transforms in ImgList are reused as slots, and one
 * signed index picks both the slot and the sprite, so any number of sprites cycles through three
 * objects. OnDrag builds up angle, OverDrag turns it into a dragType and a direction, and Update
 * turns the card to 0 or 90 degrees before calling SetImgRotate, which re-arms dragging through
 * isOver. SetClothInfo must run first to load sprites for the current cloth type and gender, and
 * it runs again when a gender button is clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class NextController : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{//换装页面左右滑动切换效果
    private Transform CurTrans;
    public List<Transform> ImgList;//换装的图片
    [SerializeField] private Text titleTEXT;//换装页面标题
    [SerializeField] private Button nanBtn;//男按钮
    [SerializeField] private Button nvBtn;//女按钮
    [SerializeField] private Button tongBtn;//通用按钮
    private GameObject selectBtn;//选择按钮
    private int index = 0;//图片下标
    private float width;//图片宽度
    private float height;//图片高度
    private DragType dragType;//滑动类型
    private bool isDrag = false;//是否拖拽
    private Vector2 pos;//当前鼠标位置
    private float lastPos;//拖拽的最后滑动的位置（鼠标的x轴坐标）

    private float angle = 0;//图片旋转的角度
    private float targetPos;//“目标位置”值
    private Vector3 nextPos;
    private Vector3 orgPos;
    /// <summary>
    /// False from the end of a drag until SetImgRotate lays the cards out again; OnBeginDrag
    /// ignores drags meanwhile, so a new swipe can't start during the swing.
    /// </summary>
    private bool isOver = true;
    private List<Sprite> sprites = new List<Sprite>();//所有服装图片
    private int ClothId;//当前服装种类ID
    private int spriteCount;//服装种类下的子类总数
    private int pinlei;//频类（暂不知道频类含义）
    private int gender;//性别标识
    /// <summary>
    /// Degrees of tilt that commit a swipe: past +25 the current card swings away to the next
    /// sprite, and past -25 the previous card swings back in.
    /// </summary>
    private float switchAngle = 25.0f;//滑动切换的有效滑动值
    //当前下标
    private int curImgIndex
    {
        get
        {
            // C# % keeps the sign of a negative index, so adding 3 and taking % again maps it into
            // 0..2; index -1 gives (-1 + 3) % 3 = 2.
            return (index % 3 + 3) % 3;
        }
    }
    //上一个下标
    private int lastImgIndex
    {
        get
        {
            return (((index - 1) % 3) + 3) % 3;
        }
    }
    //下一下下标
    private int nextImgIndex
    {
        get
        {
            return (((index + 1) % 3) + 3) % 3;
        }
    }
    //当前服装下标
    private int curSpriteIndex
    {
        get
        {
            // Same wrap over the sprite count, so slots and sprites advance together from one
            // index; with 5 sprites, index -1 gives sprite 4 while the slot is 2.
            return (index % spriteCount + spriteCount) % spriteCount;
        }
    }
    //上一个服装下标
    private int lastSpriteIndex
    {
        get
        {
            return ((index - 1) % spriteCount + spriteCount) % spriteCount;
        }
    }
    //下一个服装下标
    private int nextSpriteIndex
    {
        get
        {
            return (((index + 1) % spriteCount) + spriteCount) % spriteCount;
        }
    }

    /// <summary>
    /// 开始拖动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (isOver)
        {
            isDrag = true;
            pos = eventData.position;
            angle = 0;
        }
    }

    //拖拽中
    public void OnDrag(PointerEventData eventData)
    {
        if (!isDrag) return;//判断是否在拖拽中
        // Once the accumulated angle passes switchAngle the drag is finished at once, even while the
        // pointer is still held.
        if (angle > switchAngle || angle < -switchAngle)
        {//判断是否达到触发拖拽切换的区域
            OverDrag();//拖拽结束
            return;
        }

        // Positive when the pointer moved left since the last event; leftward drags tilt the
        // current card away, and rightward drags bring the previous card back.
        float dis = pos.x - eventData.position.x;//判断是否达到触发拖拽切换的区域:拖拽前后鼠标的移动距离

        // Each event adds 8 * deltaTime * dis degrees; at 60 fps a 30-pixel step adds 8 / 60 * 30
        // = 4 degrees.
        angle += 8 * Time.deltaTime * dis;//图片当前角度+鼠标移动距离 -> 图片旋转角度
        // A negative total shows the hidden previous card, which lies at 90 degrees, and turns it
        // back toward 0 by the same step.
        if (angle < 0)
        {
            CurTrans = ImgList[lastImgIndex];
            CurTrans.gameObject.SetActive(true);
        }
        else
        {
            CurTrans = ImgList[curImgIndex];
        }
        CurTrans.Rotate(Vector3.forward * 8 * Time.deltaTime * dis);//旋转图片
        pos = eventData.position;//当前鼠标位置
    }

    //结束拖拽
    public void OnEndDrag(PointerEventData eventData)
    {
        // When OnDrag has already ended the drag at the threshold, isDrag is false and this does
        // nothing, so OverDrag runs once per swipe.
        if (isDrag)
            OverDrag();//执行结束拖拽方法
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void InitView()
    {
        // Whether the old index was non-negative is read before the reset; it only chooses which
        // neighbour SetImgRotate lays out first.
        bool forward = index >= 0;
        index = 0;
        spriteCount = sprites.Count;
        SetImgRotate(forward);
    }

    private void Awake()
    {
        RectTransform rt = ImgList[0].GetComponent<RectTransform>();//图片的回显示组建信息
        width = rt.rect.width;//宽
        height = rt.rect.height;//高
        orgPos = ImgList[0].localPosition;//图片的原局部位置
        // The preview card sits 2.5% of the width to the left, 7.5% of the height higher and 11
        // units lower on z; a 400x600 image gives an offset of (-10, +45, -11).
        nextPos = ImgList[0].localPosition - new Vector3(width * 0.025f, height * -0.075f, 11);//图片的下一张预游览图位置
    }

    private void Start()
    {
        nanBtn.onClick.AddListener(() => { OnClickClothSex(nanBtn); });
        nvBtn.onClick.AddListener(() => { OnClickClothSex(nvBtn); });
        tongBtn.onClick.AddListener(() => { OnClickClothSex(tongBtn); });
    }
    private void Update()
    {
        if (!isDrag && CurTrans != null)
        {
            // After release the tilt moves 180 degrees per second in the sign of targetPos and is
            // clamped to 0..90, so a full swing takes half a second; a next swipe released at 30
            // needs about a third of a second for the remaining 60.
            angle += 180 * targetPos * Time.deltaTime;
            if (angle > 90)
            {
                angle = 90;
            }
            else if (angle < 0)
            {
                angle = 0;
            }

            CurTrans.rotation = Quaternion.Euler(Vector3.forward * angle);
            // Each case waits for its end angle, then lays out the cards again and clears CurTrans
            // so Update stops; next and last also move the index, while the org cases only put the
            // cards back.
            switch (dragType)
            {
                case DragType.next:
                    if (angle >= 90)
                    {
                        index++;
                        angle = 90;
                        SetImgRotate();
                        CurTrans = null;
                    }
                    break;
                case DragType.orgLast:
                    if (angle >= 90)
                    {
                        angle = 90;
                        SetImgRotate(false);
                        CurTrans = null;
                    }
                    break;
                case DragType.orgNext:
                    if (angle <= 0)
                    {
                        angle = 0;
                        SetImgRotate();
                        CurTrans = null;
                    }
                    break;
                case DragType.last:
                    if (angle <= 0)
                    {
                        index--;
                        angle = 0;
                        SetImgRotate(false);
                        CurTrans = null;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 拖拽切换后重置图片角度等值操作
    /// </summary>
    private void OverDrag()
    {
        isDrag = false;
        isOver = false;
        // Release angles map to four outcomes: 25 or more goes to next, -25 or less goes to last,
        // and anything between snaps back, with targetPos giving the direction Update turns.
        if (angle >= switchAngle)
        {
            targetPos = 1;
            dragType = DragType.next;
        }
        else if (angle <= -1 * switchAngle)
        {
            targetPos = -1;
            dragType = DragType.last;
        }
        else if (angle >= 0 && angle < switchAngle)
        {
            targetPos = -1;
            dragType = DragType.orgNext;
        }
        else
        {
            targetPos = 1;
            dragType = DragType.orgLast;
        }
        // A negative tilt was applied to the previous card starting from 90, so adding 90 gives
        // that card's real angle for Update; released at -30, it carries on from 60 toward 0.
        if (angle < 0)
        {
            angle += 90;
        }
        lastPos = angle;
    }

    /// <summary>
    /// 设置图片旋转值
    /// </summary>
    /// <param name="forward"></param>
    private void SetImgRotate(bool forward = true)
    {
        // Re-arms dragging; the current slot gets its sprite, full scale, opaque colour, the
        // original position and zero rotation.
        isOver = true;
        Transform t = SetImageInfo(curImgIndex, curSpriteIndex);//设置当前图片

        t.localScale = Vector3.one;
        t.localPosition = orgPos;
        t.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, 1);
        t.gameObject.SetActive(true);
        t.rotation = Quaternion.Euler(Vector3.forward * 0);
        if (forward)
        {
            SetLastTra();
            SetNextTra();
        }
        else
        {
            SetNextTra();
            SetLastTra();
        }
    }
    private void SetCurTra()
    {
    }

    /// <summary>
    /// The previous card is hidden at 90 degrees and moved to the last sibling, so it draws on top
    /// when a rightward drag brings it back.
    /// </summary>
    private void SetLastTra()
    {
        Transform t = SetImageInfo(lastImgIndex, lastSpriteIndex);//设置上一个图片

        t.gameObject.SetActive(false);
        t.localScale = Vector3.one;
        t.rotation = Quaternion.Euler(Vector3.forward * 90);
        t.SetSiblingIndex(ImgList.Count - 1);
        t.localPosition = orgPos;
        t.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, 1);
    }

    /// <summary>
    /// The next card waits behind the others as sibling 0, slightly smaller, partly transparent and
    /// offset to nextPos, so it shows as a preview under the current card.
    /// </summary>
    private void SetNextTra()
    {
        Transform t = SetImageInfo(nextImgIndex, nextSpriteIndex);//设置下一个图片
        t.rotation = Quaternion.Euler(Vector3.forward * 0);
        t.SetSiblingIndex(0);
        t.gameObject.SetActive(true);
        t.localScale = Vector3.one * 0.95f;
        t.localPosition = nextPos;
        t.GetComponent<Image>().color = new UnityEngine.Color(1, 1, 1, 0.8f);
    }

    //设置图片的信息
    private Transform SetImageInfo(int imgIndex, int spriteIndex)
    {
        Transform t = ImgList[imgIndex];
        // Each slot must carry a SelectClothController, which receives the sprite and the pinlei
        // value.
        SelectClothController selectCloth = t.GetComponent<SelectClothController>();
        selectCloth.SetInfo(sprites[spriteIndex], pinlei);
        return t;
    }

    /// <summary>
    /// 基类：切换图片
    /// </summary>
    /// <param name="ClothID">显示图片下标ID</param>
    /// <param name="IsChangeName"></param>
    public void SetClothInfo(int ClothID, bool IsChangeName = false)
    {
        // pinlei stays 0 except for cloth types 3 and 5, which hide the gender buttons and pass
        // their own ID on; the other types show the buttons again.
        pinlei = 0;
        // False for a new cloth type: the type is stored, the title is set, and the selection goes
        // back to the first gender button with gender 0. True comes from a gender click and keeps
        // the stored type.
        if (!IsChangeName)
        {
            ClothId = ClothID;
            titleTEXT.text = Player.GetEnumDescription((ClothType)ClothID);
            if (selectBtn != null) selectBtn.SetActive(false);
            // Child 1 of each gender button is its selection marker.
            selectBtn = nanBtn.transform.GetChild(1).gameObject;
            selectBtn.SetActive(true);
            gender = 0;
        }
        if (ClothID == (int)ClothType.zhentou || ClothID == (int)ClothType.xifu)
        {
            nanBtn.gameObject.SetActive(false);
            nvBtn.gameObject.SetActive(false);
            tongBtn.gameObject.SetActive(false);
            pinlei = ClothID;
        }
        else
        {
            nanBtn.gameObject.SetActive(true);
            nvBtn.gameObject.SetActive(true);
            tongBtn.gameObject.SetActive(true);
        }
        // The resource key joins the stored type and the gender; type 2 with gender 1 gives
        // pinlei2/1.
        string clothKeyStr = "pinlei" + ClothId + "/" + gender;
        ResourcesHelper.LoadAllResourseSprite(clothKeyStr);
        // An empty result keeps the sprites loaded before, and then the carousel starts again at
        // index 0.
        if (ResourcesHelper.spriteList2[clothKeyStr].Count > 0)
        {
            sprites = ResourcesHelper.spriteList2[clothKeyStr];
        }
        InitView();
    }

    /// <summary>
    /// 关闭按钮 关闭界面
    /// </summary>
    public void OnClickCloseBtn()
    {
        UIManager.Instance.CloseUI(GlobalConstant.UIName.SelectCanvas);
        ObserverNotificationCenter.Instance.PostNotify("OpenMainCanvas", true);
    }

    public void OnClickClothSex(Button btn)
    {
        // Gender is parsed from the button's name, so each button must be named by an integer;
        // clicking the gender already selected does nothing. selectBtn must already be set by an
        // earlier SetClothInfo.
        if (gender == Int32.Parse(btn.name)) return;
        selectBtn.SetActive(false);
        selectBtn = btn.transform.GetChild(1).gameObject;
        selectBtn.SetActive(true);
        gender = Int32.Parse(btn.name);
        SetClothInfo(ClothId, true);
    }
}
