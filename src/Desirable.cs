/// <summary>
/// The goods customers want and the player throws.
/// </summary>
public class Desirable {
    public enum Type {
        Video,
        Game,
        CDB,
        Popcorn,
        Soda
    }

    /// <summary>
    /// Sprites are named after their type, e.g. "Popcorn".
    /// </summary>
    public static string TypeToSpriteName(Type type) {
        return type.ToString();
    }
}
