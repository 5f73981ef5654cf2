/// <summary>
/// EventData の event_content 列に書くイベント行の種類 (EventController.StartEvent が振り分ける)。
/// </summary>
public class define
{
    /// <summary>
    /// Each value is its identifier without the EVE_ prefix, and the list is kept in alphabetical
    /// order of value. A data row must match the value, not the identifier, letter for letter, so a
    /// constant can be renamed freely but its string can only change together with every row that
    /// uses it.
    /// </summary>
    public const string EVE_BLACK_IN = "BLACK_IN";
    public const string EVE_BLACK_OUT = "BLACK_OUT";
    /// <summary>
    /// Being const, each of these can stand as a case label in a switch over a row's text, and two
    /// constants with the same value would then be a compile error as duplicate labels.
    /// </summary>
    public const string EVE_CAMERA_ROTATE_ANIM_X = "CAMERA_ROTATE_ANIM_X";
    public const string EVE_CAMERA_ROTATE_ANIM_Y = "CAMERA_ROTATE_ANIM_Y";
    public const string EVE_CAMERA_ROTATE_Y = "CAMERA_ROTATE_Y";
    public const string EVE_CAMERA_SHAKE = "CAMERA_SHAKE";
    public const string EVE_CAMERA_ZOOM = "CAMERA_ZOOM";
    public const string EVE_CHANGE_SCENE = "CHANGE_SCENE";
    public const string EVE_CHECK_FLG = "CHECK_FLG";
    public const string EVE_CHECK_FULL_IMAGE = "CHECK_FULL_IMAGE";
    public const string EVE_CHECK_NOT_FLG = "CHECK_NOT_FLG";
    public const string EVE_CHECK_USE_ITEM = "CHECK_USE_ITEM";
    public const string EVE_CONTENT_FULL_IMAGE = "CONTENT_FULL_IMAGE";
    public const string EVE_CONTENT_MESSAGE = "CONTENT_MESSAGE";
    public const string EVE_CREATE_PREFAB = "CREATE_PREFAB";
    public const string EVE_DELAY = "DELAY";
    public const string EVE_DELETE_ITEM = "DELETE_ITEM";
    public const string EVE_DELETE_PREFAB = "DELETE_PREFAB";
    public const string EVE_DISPLAY_ITEM = "DISPLAY_ITEM";
    public const string EVE_END_EVENT = "END_EVENT";
    public const string EVE_EVENT_END_AND_BACKBTN = "EVENT_END_AND_BACKBTN";
    public const string EVE_GET_ACHIEVEMENT = "GET_ACHIEVEMENT";
    public const string EVE_GET_ARCHIVE = "GET_ARCHIVE";
    public const string EVE_GET_ITEM = "GET_ITEM";
    public const string EVE_IMPOSSIBLE_MAP = "IMPOSSIBLE_MAP";
    public const string EVE_JUMP_EVENT = "JUMP_EVENT";
    public const string EVE_LOAD_SCENE = "LOAD_SCENE";
    public const string EVE_NOT_FULL_IMAGE = "NOT_FULL_IMAGE";
    public const string EVE_PLAY_SE = "PLAY_SE";
    /// <summary>
    /// The value keeps the spelling ENVIROMENT, as does STOP_SE_ENVIROMENT, so table rows must be
    /// written the same way to match.
    /// </summary>
    public const string EVE_PLAY_SE_ENVIROMENT = "PLAY_SE_ENVIROMENT";
    public const string EVE_PLAY_SE_REPEAT = "PLAY_SE_REPEAT";
    /// <summary>
    /// Likewise RANDUM here: the data must use this exact spelling.
    /// </summary>
    public const string EVE_RANDUM_EVENT = "RANDUM_EVENT";
    public const string EVE_REDUCE_MAGATAMA = "REDUCE_MAGATAMA";
    public const string EVE_SET_FLG = "SET_FLG";
    public const string EVE_SET_SPRITE = "SET_SPRITE";
    public const string EVE_SPECIAL_EVENT = "SPECIAL_EVENT";
    public const string EVE_STOP_SE = "STOP_SE";
    public const string EVE_STOP_SE_ENVIROMENT = "STOP_SE_ENVIROMENT";
    public const string EVE_SUBMIT_ACHIEVEMENT = "SUBMIT_ACHIEVEMENT";
    public const string EVE_UI_BUTTON_FALSE = "UI_BUTTON_FALSE";
    public const string EVE_UI_BUTTON_TRUE = "UI_BUTTON_TRUE";
    public const string EVE_UPDATE_UI = "UPDATE_UI";
    public const string EVE_VIBRATE = "VIBRATE";
    public const string EVE_VIEW_CHANGE = "VIEW_CHANGE";
}
