/// <summary>
/// Shop sticker kinds; None is 0, the default, followed by New and Affordable.
/// </summary>
public enum ShopStickerType
{
	None,
	New,
	Affordable
}
