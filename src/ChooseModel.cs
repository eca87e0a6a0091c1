/*
 * Three enums: ClothType members carry Chinese display strings through Description attributes,
 * while DragType and ViewScenes are plain named values with default numbering from zero.
 */
using System.ComponentModel;

public enum ClothType
{
    [Description("T恤")]
    TShirt,
    [Description("卫衣")]
    Hoodie,
    [Description("衬衫")]
    Chenshan,
    [Description("枕头")]
    zhentou,
    [Description("丝巾")]
    sijin,
    [Description("西服")]
    xifu
}

public enum DragType
{
	next,
	orgNext,
	last,
	orgLast
}

public enum ViewScenes
{
    NoView,
    MainView,
    ChooseClothesView,
    ChoosePatternView,
    FabricManagerView,
    ModelStoreView,
    BackgroundManagerView
}
