// PLEASE DO NOT CHANGE UNLESS YOU KNOW WHAT YOU ARE DOING


/// <summary>
/// 游戏发行商
/// </summary>
public enum EPublisher
{
    /// <summary>
    /// Values are implicit (0 to 4), so inserting or reordering members renumbers those after.
    /// </summary>
    Default,//默认账号渠道
    QQ_HALL,//QQ大厅
    QUICKSDK,
    Google_APPLE,//苹果渠道或Google渠道
    Amazon,//Amazon渠道
}
