/// <summary>
/// The kinds of id that name the player to outside services.
/// </summary>
public enum UserIDType
{
    GCID,
    UserGUID,
}
