/*
 * Builds the login server picker. LoginServerList splits the servers in LocalServers.Info into
 * numbered areas of ten. Clicking an area lays out one LoginServerItem per server in that range,
 * in a two-column grid inside a scroll view. Both kinds of item are cloned from templates
 * registered in Awake and kept in pooled lists, so a refresh reuses objects and hides the extra
 * ones. Clicking a server hides the list, selects that server's data and asks Login to update its
 * current server.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cell in the server grid. It shows a server's status icon, status text and zone-numbered
/// name, and reports clicks through onItemClick.
/// </summary>
public class LoginServerItem : MonoBehaviour
{
    public UISprite statuIcon;
    public UILabel statu;
    public UILabel name;

    LocalServers.ServerData mData;

    public LocalServers.ServerData Data
    {
        get { return mData; }
    }

    public System.Action<LoginServerItem> onItemClick;

    /// <summary>
    /// Shared by all instances. SetTemplate must run before GetNew, and LoginServerList calls it in
    /// Awake.
    /// </summary>
    static GameObject mTemplate;

    public static void SetTemplate( GameObject _template )
    {
        mTemplate = _template;
    }

    public static LoginServerItem GetNew()
    {
        // Clones the template and returns its LoginServerItem component. The clone has no parent
        // until the caller sets one.
        return GameObject.Instantiate( mTemplate ).GetComponent<LoginServerItem>();
    }

    public void SetData( LocalServers.ServerData _data )
    {
        mData = _data;

        statuIcon.spriteName = GetStatuSprite( _data.status );
        statu.text = GetStatuName( _data.status );
        // The icon is hidden for servers that are off, and GetStatuSprite gives no sprite for that
        // state.
        statuIcon.gameObject.SetActive( _data.status != ServerStatus.off );
        // The localized format string gets zoneId as argument 0 and name as argument 1.
        name.text = string.Format( Localization2.Get( "login_server_name" ), mData.zoneId, mData.name );

    }

    public void OnItemClick()
    {
        if( null != onItemClick )
        {
            onItemClick(this);
        }
    }

    /// <summary>
    /// Maps a status to localized text. Full and stopRegister share one text, and any other value
    /// gives an empty string.
    /// </summary>
    public static string GetStatuName( ServerStatus _statu )
    {
        string result = string.Empty;
        if( _statu == ServerStatus.off )
        {
            result = Localization2.Get( "login_server_statu_off" );
        }
        else if( _statu == ServerStatus.busy )
        {
            result = Localization2.Get( "login_server_statu_busy" );
        }
        else if( _statu == ServerStatus.full || _statu == ServerStatus.stopRegister )
        {
            result = Localization2.Get( "login_server_statu_full" );
        }
        else if( _statu == ServerStatus.good )
        {
            result = Localization2.Get( "login_server_statu_good" );
        }
        return result;
    }

    /// <summary>
    /// Returns a colored sprite name for busy, full and good, and an empty string for off or any
    /// other status.
    /// </summary>
    public static string GetStatuSprite( ServerStatus _statu )
    {
        string result = string.Empty;
        if( _statu == ServerStatus.off )
        {
            return string.Empty;
        }
        else if( _statu == ServerStatus.busy )
        {
            result = "login_server_state_yellow";
        }
        else if( _statu == ServerStatus.full )
        {
            result = "login_server_state_red";
        }
        else if( _statu == ServerStatus.good )
        {
            result = "login_server_state_green";
        }
        return result;
    }
}

/// <summary>
/// Popup that lists servers by area. Its single live instance is reachable through Instance, which
/// is set in Awake and cleared in OnDestroy.
/// </summary>
public class LoginServerList : MonoBehaviour
{


    public UIButton2 buttonClose;

    [Header("areas")]
    public UIGrid areaGrid;
    public GameObject areaTemplate;

    [Header("server list")]
    public GameObject serverTemplate;
    public UIScrollView serverScrollview;

    [Header("last server")]
    public UILabel lastLogin;

    static LoginServerList mInstance;

    public static LoginServerList Instance
    {
        get { return mInstance; }
    }

    /// <summary>
    /// Servers per area. Both the area buttons and the server grid count server numbers from 1 in
    /// blocks of this size.
    /// </summary>
    const int areaSize = 10;
    List<LoginServerAreaItem> areaItems = new List<LoginServerAreaItem>();
    List<LoginServerItem> serverItems = new List<LoginServerItem>();

    Vector2 serverScrollOffset = Vector2.zero;
    Vector2 serverScrollMargin = Vector2.zero;
    /// <summary>
    /// Width and height of one server cell. The grid moves by these amounts per column and per row.
    /// </summary>
    Vector2 serverItemSize = new Vector2( 586, 171 );

    void Awake()
    {
        LoginServerAreaItem.SetTemplate( areaTemplate );
        LoginServerItem.SetTemplate( serverTemplate );

        mInstance = this;
    }

    void Start()
    {
        Events.Subscribe( EventEnum.LoginServerListLoad, OnServerListLoad );

    }

    void OnDestroy()
    {
        mInstance = null;
    }

    public void Show()
    {
        this.gameObject.SetActive( true );
        Refresh();
    }

    public void Hide()
    {
        this.gameObject.SetActive( false );
    }

    public void Refresh()
    {
        areaGrid.sorting = UIGrid.Sorting.Custom;
        areaGrid.onCustomSort = AreaCompare;

        LocalServers.ServerInfo info = LocalServers.Info;
        // Integer division plus one: 25 servers give 3 areas, and 0 servers still give 1, so
        // areaItems[0] exists for the click below.
        int areaCount = info.serverCount / areaSize + 1;

        for( int i = 0; i < areaCount; i++ )
        {
            LoginServerAreaItem item = null;

            // Area items are reused by index. New ones are cloned, parented to the grid with
            // position and scale reset, and added to the pool.
            if( i < areaItems.Count )
            {
                item = areaItems[i];
            }
            else
            {
                item = LoginServerAreaItem.GetNew();
                item.transform.SetParent( areaGrid.transform );
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.onItemClick = OnAreaItemClick;
                areaItems.Add( item );
            }

            item.gameObject.SetActive( true );
            item.transform.name = "areaItem" + i;
            // Area i covers server numbers i*10+1 to i*10+10, so i = 2 covers 21 to 30.
            item.SetRange( i * areaSize + 1, i * areaSize + areaSize );
        }

        // Pooled items past the current count are hidden, not destroyed.
        for( int i = areaCount; i < areaItems.Count; i++ )
        {
            areaItems[i].gameObject.SetActive( false );
        }

        areaGrid.Reposition();

        // Clicking the remembered active area again rebuilds its server grid. If no area is
        // remembered, the first area is used.
        if( null != LoginServerAreaItem.ActiveItem )
        {
            LoginServerAreaItem.ActiveItem.OnClick();
        }
        else
        {
            areaItems[0].OnClick();
        }

    }

    public void OnButtonCloseClick()
    {
        this.gameObject.SetActive( false );
    }

    void OnServerItemClick( LoginServerItem sender )
    {
        Hide();
        LocalServers.ServerData.Select( null != sender ? sender.Data : null );
        Login.Instance.UpdateCurrentServer();
    }

    void OnAreaItemClick( LoginServerAreaItem sender )
    {
        if( null == sender )
            return;

        // Places the first cell at the panel's top-left corner. x is minus half the panel width
        // plus 30, and y is half the panel height plus 2.
        serverScrollMargin = new Vector2( 30, 2 );
        serverScrollOffset = new Vector2( -serverScrollview.panel.width * 0.5f + serverScrollMargin.x, serverScrollview.panel.height * 0.5f + serverScrollMargin.y );

        LocalServers.ServerInfo info = LocalServers.Info;
        int j = 0;
        LoginServerItem item;
        for( int i = sender.Min; i <= sender.Max; i++ )
        {
            // Server numbers start at 1 and stop at serverCount, so the last area may fill fewer
            // than ten cells.
            if( i > info.serverCount )
                break;

            item = null;

            if( j < serverItems.Count )
            {
                item = serverItems[j];
            }
            else
            {
                item = LoginServerItem.GetNew();
                item.transform.SetParent( serverScrollview.transform );
                item.transform.localScale = Vector3.one;
                item.onItemClick = OnServerItemClick;
                serverItems.Add( item );
            }

            item.gameObject.SetActive( true );

            // Two cells per row: j = 3 gives row 1, column 1, placed 586 to the right of the
            // offset and 171 below it.
            int lineIndex = j / 2;
            int itemIndex = j % 2;

            item.transform.localPosition = new Vector3( serverScrollOffset.x + itemIndex * serverItemSize.x, serverScrollOffset.y - lineIndex * serverItemSize.y, 0 );
            // Server number i maps to array index i - 1.
            item.SetData( info.servers[i - 1] );

            j++;
        }

        for( int i = j; i < serverItems.Count; i++ )
        {
            serverItems[i].gameObject.SetActive( false );
        }

        int lastZoneID = LocalServers.GetLastServer();

        // A negative id clears the label. If GetByZoneID cannot resolve the id, the label is left
        // as it was.
        if( lastZoneID < 0 )
        {
            lastLogin.text = string.Empty;
        }
        else
        {
            LocalServers.ServerData lastServer = LocalServers.GetByZoneID( lastZoneID );

            if( null != lastServer )
            {
                lastLogin.text = string.Format( Localization2.Get( "login_last_server" ), lastServer.ToString(), LoginServerItem.GetStatuName( lastServer.status ) );
            }
        }

    }

    /// <summary>
    /// Grid sort callback that orders area items by the names Refresh gave them.
    /// </summary>
    int AreaCompare( Transform a, Transform b )
    {

        return (a.name.CompareTo( b.name ) );
    }

    void OnServerListLoad()
    {
        Refresh();
    }

}
