/// <summary>
/// The kinds a gun belongs to (a secret boss may ask for a gun of a kind).
/// </summary>
public enum GunType
{
    NONE = 0,
}
