/// <summary>
/// Two enemy states, Search and Hunt, with no behaviour attached here.
/// </summary>
public enum EnemyStateType
{
    Search,
    Hunt
}
