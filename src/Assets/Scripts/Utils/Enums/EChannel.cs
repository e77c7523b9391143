/// <summary>
/// Numbers each distribution channel with sparse values, so members cannot index an array directly.
/// </summary>
public enum EChannel
{
    QUICK_DEBUG = 0,
    JIUYOU = 9,
    QIHU360 = 12,
    BAIDU = 14,
    XIAOMI = 15,
    YOUXI4399 = 27,
    YINGYONGBAO = 32,
    CN_ANROID_END = 1000,
    QQHALL = 1001,
    GooglePlay = 2001,
    IOS = 3001,
    Amazon = 4001,
    TapTap = 12000,
    Unknown = 12345
}
