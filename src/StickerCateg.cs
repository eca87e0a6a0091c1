/// <summary>
/// Sticker categories with fixed values from 0 to 7; StickerAction shows delete rather than
/// download when the current category is 我的.
/// </summary>
public enum StickerCateg
{
	[System.ComponentModel.Description("最近")]
	最近 = 0,
	[System.ComponentModel.Description("我的")]
	我的 = 1,
	[System.ComponentModel.Description("人物")]
	人物 = 2,
	[System.ComponentModel.Description("动物")]
	动物 = 3,
	[System.ComponentModel.Description("风景")]
	风景 = 4,
	[System.ComponentModel.Description("文字")]
	文字 = 5,
	[System.ComponentModel.Description("符号")]
	符号 = 6,
	[System.ComponentModel.Description("其他")]
	其他 = 7
}
